/*
 * Drives a serial line for a framed, byte-level protocol: the class extends SerialPort, fixes its
 * line settings at construction and adds framed send and receive on top. Send clears both buffers,
 * writes a frame one byte at a time and then waits for a single reply byte that must be ACK.
 * Receive skips to a start byte, collects bytes up to an end byte, reads one check byte and
 * compares it with its own XOR of the frame. Both methods take a timeout from the caller and put
 * both timeouts back to infinite in finally, so a timeout never carries over to the next call.
 * Each failure is logged to the console and rethrown wrapped in a plain Exception.
 */
using System;
using System.IO.Ports;

namespace Garviza.Communication.Components
{
    public class ComIO : SerialPort
    {
        private string K_Name = "ComIO";
        private string K_Version = "2.0.0";
        private string K_NameVersion = "";

        /// <summary>
        /// These line settings are read only by the constructor, so changing them afterwards has no
        /// effect on the port.
        /// </summary>
        private string port = "COM1";
        private int baudRate = 9600;
        private Parity parity = Parity.None;
        private bool dtrControl = true;
        private bool rtsEnable = true;
        private Handshake handshake = Handshake.None;
        private StopBits stopBits = StopBits.One;
        private int dataBits = 8;

        /// <summary>
        /// Capacity of receiveBuf. Receive stores frame bytes only while fewer than maxBuffer - 3
        /// are held, which leaves room for the end byte and the check byte.
        /// </summary>
        private int maxBuffer = 100;

        private byte[] receiveBuf;

        /// <summary>
        /// Only MessageToString uses these framing bytes. Send and Receive compare against the
        /// equal values on Message instead.
        /// </summary>
        public static byte K_STX = (byte)'\x02';
        public static byte K_SOH = (byte)'\x01';
        public static byte K_ETX = (byte)'\x03';
        public static byte K_ACK = (byte)'\x06';
        public static byte K_NCK = (byte)'\x15';
        public static byte K_CR = (byte)'\x0D';

        public ComIO(string pPort)
        {
            // The port is appended to the name, e.g. "ComIO.COM3", and that name prefixes every
            // log line.
            this.K_Name = this.K_Name + "." + pPort;
            this.K_NameVersion = this.K_Name + "-[" + this.K_Version + "]";
            this.port = pPort;

            this.PortName = pPort;
            this.BaudRate = this.baudRate;
            this.DtrEnable = this.dtrControl;
            this.Handshake = this.handshake;
            this.RtsEnable = this.rtsEnable;
            this.Parity = this.parity;
            this.StopBits = this.stopBits;
            this.DataBits = this.dataBits;
            // The receive buffer is allocated once and reused by every Receive call. Receive
            // copies the bytes out before returning.
            this.receiveBuf = new byte[this.maxBuffer];

            Console.WriteLine($"{this.K_NameVersion}.Construct - Port: '{this.port}'");
        }

        /// <summary>
        /// Calling this when the port is already open does nothing. It hides SerialPort.Open rather
        /// than overriding it, so a call made through a SerialPort reference skips this logic. On
        /// failure the port is closed again before the error is wrapped.
        /// </summary>
        public void Open() {
            if (!this.IsOpen) {
                try {
                    base.Open();
                    Console.WriteLine($"{this.K_Name}.Open");
                } catch (Exception error) {
                    base.Close();
                    throw new Exception($"{this.K_Name}.Open - Erro ao abrir canal serial", error);
                }
            }
        }

        public void Close() {
            if (this.IsOpen) {
                try {
                    base.Close();
                    Console.WriteLine($"{this.K_Name}.Close");
                } catch (Exception error) {
                    throw new Exception($"{this.K_Name}.Close - Erro ao fechar canal serial", error);
                }
            }
        }

        public void Send(byte[] pMessage, int pTimeout) {
            try
            {
                Console.WriteLine(this.K_Name + ".TX: " + MessageToString(pMessage));
                // Pending bytes are discarded before sending so that a stale byte cannot be taken
                // as the reply to this frame.
                this.clear();
                this.SetTimeout(pTimeout);

                // Each byte is written alone, followed by a 300 ms pause, so a 7-byte frame takes
                // about 2.1 s before the reply is read. The write timeout applies to each byte
                // separately.
                for (int i = 0; i < pMessage.Length; i++)
                {
                    this.Write(pMessage, i, 1);
                    System.Threading.Thread.Sleep(300);
                }

                // Exactly one reply byte is read. With a positive pTimeout a silent device raises
                // TimeoutException; otherwise the read blocks indefinitely.
                byte receivedByte = (byte)this.ReadByte();

                // The exceptions thrown here are caught by the general catch below and wrapped
                // once more, so the NCK or unexpected-byte text ends up as the inner exception's
                // message.
                if (receivedByte == Message.K_NCK)
                {
                    string msg = this.K_Name + ".TX: Recebido - <nck>";
                    Console.WriteLine(msg);
                    throw new Exception(msg);
                }
                if(receivedByte != Message.K_ACK)
                {
                    this.clear();
                    string msg = string.Format(this.K_Name + ".TX: Esperando <ack> ou <nck> - recebido: {0}", receivedByte.ToString());
                    Console.WriteLine(msg);
                    throw new Exception(msg);
                }
            } catch (TimeoutException error) {
                string msg = this.K_Name + ".TX: Timeout";
                Console.WriteLine(msg + " - " + error.Message);
                throw new Exception(msg, error);
            } catch (System.IO.IOException error) {
                string msg = this.K_Name + ".TX: IOException";
                Console.WriteLine(msg + " - " + error.Message);
                throw new Exception(msg, error);
            } catch (Exception error) {
                string msg = this.K_Name + ".TX: Exception";
                Console.WriteLine(msg + " - " + error.Message);
                throw new Exception(msg, error);
            } finally {
                this.ResetTimeout();
            }
        }

        public byte[] Receive(int pTimeout)
        {
            byte crc_calc = (byte)'\x00';
            byte read = (byte)'\x00';
            int receivedBytes = 0;
            byte[] ret;

            try
            {
                this.SetTimeout(pTimeout);

                // Every byte ahead of the start byte is dropped after being printed to the console
                // as a number.
                while ((read = (byte)this.ReadByte()) != Message.K_STX) { Console.WriteLine(read); }
            
                this.SetTimeout(pTimeout);
                
                // The start byte is stored but left out of crc_calc, which matches Message's LRC,
                // since that also starts after it.
                receiveBuf[receivedBytes++] = read;

                while ((read = (byte)this.ReadByte()) != Message.K_ETX)
                {
                    // Once 97 bytes (maxBuffer - 3) are held, later bytes are still read until the
                    // end byte arrives, but they are dropped and left out of the XOR, so the two
                    // remaining slots stay free.
                    if(receivedBytes < (this.maxBuffer - 3))
                    {
                        receiveBuf[receivedBytes++] = read;
                        crc_calc ^= read;    
                    }
                }

                receiveBuf[receivedBytes++] = read;
                crc_calc ^= read;

                // Worked example: for the content bytes 'I','D','0','5' followed by end byte 0x03,
                // crc_calc is 0x49^0x44^0x30^0x35^0x03 = 0x0B, and the byte read here must equal
                // that value.
                read = (byte)this.ReadByte();
                receiveBuf[receivedBytes++] = read;

                // On a mismatch an NCK is written back before throwing. A match writes nothing, so
                // no ACK is sent from here.
                if (crc_calc != read)
                {
                    this.Write(new byte[] { Message.K_NCK }, 0, 1);
                    string msg = this.K_Name + ".RX: Transmitido - <nck>";
                    Console.WriteLine(msg);
                    throw new Exception(msg + string.Format(": Recebido: {0}, Calculado: {1}", read.ToString("X2"), crc_calc.ToString("X2")));
                }

            } catch (TimeoutException error) {
                string msg = this.K_Name + ".RX: Timeout";
                Console.WriteLine(msg + " - " + error.Message);
                throw new Exception(msg, error);
            } catch (System.IO.IOException error) {
                string msg = this.K_Name + ".RX: IOException";
                Console.WriteLine(msg + " - " + error.Message);
                throw new Exception(msg, error);
            } catch (Exception error) {
                string msg = this.K_Name + ".RX: Exception";
                Console.WriteLine(msg + " - " + error.Message);
                throw new Exception(msg, error);
            } finally {
                this.ResetTimeout();
            }

            ret = new byte[receivedBytes];
            for(int i = 0; i < receivedBytes; i++)
            {
                ret[i] = this.receiveBuf[i];
            }

            Console.WriteLine(this.K_Name + ".RX: " + MessageToString(ret));

            return ret;
        }

        /// <summary>
        /// A zero or negative pTimeout means no timeout: both timeouts are set to -1, SerialPort's
        /// infinite value.
        /// </summary>
        private void SetTimeout(int pTimeOut)
        {
            if(pTimeOut > 0)
            {
                this.WriteTimeout = pTimeOut;
                this.ReadTimeout = pTimeOut;
            } else
            {
                this.ResetTimeout();
            }
        }

        private void ResetTimeout()
        {
            this.WriteTimeout = -1;
            this.ReadTimeout = -1;
        }

        private void clear()
        {
            this.DiscardOutBuffer();
            this.DiscardInBuffer();
        }

        private char ByteToChar(byte pByte)
        {
            return ((char)pByte);
        }

        private string ByteToStringHexa(byte pByte)
        {
            return string.Format("<0x{0}>", pByte.ToString("X2"));
        }

        /// <summary>
        /// Renders a frame for the log. The first byte appears as &lt;stx&gt; or hex, inner bytes
        /// as characters, the second-to-last byte as &lt;etx&gt; or hex, and the last byte always
        /// as hex. A note is appended when the start or end byte is wrong. The buffer needs at
        /// least two bytes.
        /// </summary>
        private string MessageToString(byte[] pBuf)
        {
            string ret = "";
            int i;
            int len = pBuf.Length;

            i = 0;
            ret += (pBuf[i] == K_STX) ? "<stx>" : this.ByteToStringHexa(pBuf[i]);

            for (i = 1; i < len - 2; i++)
            {
                ret += this.ByteToChar(pBuf[i]).ToString();
            }

            i = len - 2;
            ret += (pBuf[i] == K_ETX) ? "<etx>" : this.ByteToStringHexa(pBuf[i]);

            i = len - 1;
            ret += this.ByteToStringHexa(pBuf[i]);

            ret += (pBuf[0] == K_STX && pBuf[len - 2] == K_ETX) ? "" : " - Mensagem com formato inválido.";

            return ret;
        }
    }
}
