/*
 * Builds and reads frames laid out as STX, a two-character code, a body, ETX and a check byte. The
 * check byte is the XOR of every byte between STX and itself, with ETX included. One constructor
 * encodes text into this layout; another copies a received buffer and rewrites its last byte with
 * a freshly computed check. The properties slice the code and body back out as text.
 */
using System.Text;

namespace Garviza.Communication.Components
{
    public class Message
    {
        public static byte K_STX = 0x02;
        public static byte K_SOH = 0x01;
        public static byte K_ETX = 0x03;
        public static byte K_ACK = 0x06;
        public static byte K_NCK = 0x15;
        public static byte K_CR = 0x0D;

        private const string K_Name = "Message";
        private const string K_Version = "2.0.0";
        private const string K_NameVersion = "Message[2.0.0]";

        private byte[] buf;
        private byte lrc;
        private int length;

        public byte[] Buf
        {
            get { return this.buf; }
        }
        
        public int Length
        {
            get { return this.length; }
        }

        private Message() { }

        public string Information
        {
            get { return this.Code + this.Body; }
        }

        public string Code
        {
            get
            {
                StringBuilder sb = new StringBuilder(2);
                sb.Append((char)buf[1]);
                sb.Append((char)buf[2]);
                return sb.ToString();
            }
        }

        public string Body
        {
            get
            {
                // The body is every byte from index 3 up to, but not including, the ETX slot, so
                // its length is length - 5; for example, a 7-byte frame yields a 2-character body.
                StringBuilder sb = new StringBuilder(length - 5);
                for (int i = 0; i < this.length - 5; i++)
                {
                    sb.Append((char)buf[i+3]);
                }
                return sb.ToString();
            }
        }

        public byte LRC
        {
            get { return this.lrc; }
        }
        
        /// <summary>
        /// True when the body's last character is SOH. An empty body throws here.
        /// </summary>
        public bool Next
        {
            get { return (this.Body[this.Body.Length - 1] == K_SOH); }
        }

        /// <summary>
        /// A body shorter than five characters, or one whose fourth character is 'E', counts as an
        /// error.
        /// </summary>
        public bool Error
        {
            get { return (this.Body.Length < 5 || this.Body[3] == 'E'); }
        }

        public Message(string pCode, string pBody) : this(string.Concat(pCode,pBody)) { }

        /// <summary>
        /// The frame length is the text length plus three, for STX, ETX and the check byte. Each
        /// char is cast to a byte, which keeps only its low 8 bits.
        /// </summary>
        public Message(string pInformation)
        {
            this.length = 1 + pInformation.Length + 1 + 1;
            this.buf = new byte[length];

            this.buf[0] = Message.K_STX;
            
            for(int i=0; i < pInformation.Length; i++)
            {
                this.buf[i + 1] = (byte)pInformation[i];
            }

            this.buf[length - 2] = Message.K_ETX;

            this.lrc = this.Calc_LRC();

            this.buf[length - 1] = lrc;

        }
        public Message(byte[] pBuf)
        {
            this.length = pBuf.Length;
            this.buf = new byte[this.length];

            for (int i = 0; i < this.length; i++)
            {
                this.buf[i] = pBuf[i];
            }

            // The check is recomputed over the copied bytes and written over the last byte, so Buf
            // and LRC never show the check byte that actually arrived. ComIO.Receive has already
            // compared that byte.
            this.lrc = Calc_LRC();

            this.buf[length - 1] = lrc;
        }

        public override string ToString()
        {
            return "<STX><"+this.Code+"><"+this.Body+"><ETX><0x"+this.LRC.ToString("X2")+">";
        }
        
        /// <summary>
        /// Worked example: for "ID05" the XOR of 0x49, 0x44, 0x30, 0x35 and ETX 0x03 gives 0x0B.
        /// </summary>
        private byte Calc_LRC()
        {
            byte ret = 0x00;
            for (int i = 1; i < length - 1; i++)
            {
                ret = (byte)(ret ^ buf[i]); //'calcula o crc
            }
            return ret;
        }

    }
}
