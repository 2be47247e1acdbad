/*
 * Represents one addressed device on a serial port and maps text commands onto framed messages.
 * Open runs a fixed handshake: it opens the port, selects the device with an ID command that
 * carries the two-digit address, and reads the family from the reply. It then waits one second,
 * sends a CF command, and parses the tank count and a six-character field from that reply. Send
 * runs Open first when that handshake has not yet marked the device open. Receive joins the bodies
 * of consecutive frames while each one signals that more follow, and every layer wraps its errors
 * with a message that names this device.
 */
using System;
using System.Threading;

namespace Garviza.Communication.Components
{
    public enum eType : int
    {
        ELET1 = 0,
        MT1 = 1,
        MTV1 = 2
    };

    public class Comm
    {
        private string K_Name = "Comm";
        private string K_Version = "2.0.0";
        private string K_NameVersion = "";

        private eType type = eType.ELET1;
        private string family = "A";
        private int address = 0;
        private int numTanques = 0;
        private string ofe = "";
        private string portName = "";
        /// <summary>
        /// Set as soon as the ID step gets a reply and cleared only by Close. Send checks it to
        /// decide whether Open must run.
        /// </summary>
        private bool isOpen = false;
        
        private ComIO comIO = null;

        public string PortName { get { return this.portName; } }
        public eType Type { get { return this.type; }  }
        public string Family { get { return this.family; } }
        public int Address { get { return this.address; } }
        public int NumeroTanques { get { return this.numTanques; } }
        public string OFE { get { return this.ofe; } }

        private Comm() { }

        /// <summary>
        /// Creates the ComIO but does not open the port; nothing reaches the device until Open or
        /// Send.
        /// </summary>
        public Comm(eType pType, int pAddress, string pPortName)
        {
            this.K_Name = string.Format("{0}.{1}", this.K_Name, pType.ToString());
            this.K_NameVersion = this.K_Name + "-[" + this.K_Version + "]";

            this.type = pType;
            this.address = pAddress;
            this.portName = pPortName;

            Console.WriteLine($"{this.K_NameVersion}.Construct - Port: '{this.portName}', Address: '{this.address}', Type: '{this.type}'");

            this.comIO = new ComIO(portName);
        }

        public void Open()
        {
            try
            {
                Console.WriteLine($"{this.K_NameVersion}.Open");

                // abre a porta serial
                try
                {
                    this.comIO.Open();
                } catch ( Exception error)
                {
                    throw new Exception($"{this.K_Name}.Receive: Erro ao abrir porta serial: '{this.portName}'",error);
                }

                // seleciona o equipamento
                try
                {
                    // The address is formatted to two digits, e.g. 5 becomes "05", so the frame is
                    // STX 'I' 'D' '0' '5' ETX followed by the check byte.
                    Message messageToSend = new Message("ID", address.ToString("00"));
                    this.comIO.Send(messageToSend.Buf, 1000);

                    string receivedInformation = this.Receive(1000);
                    
                    // Because isOpen is set before the family and the configuration are parsed, a
                    // later throw in Open still leaves it true, and Send will then not call Open
                    // again.
                    this.isOpen = true;

                    // Family is the first character of the joined reply bodies. An empty reply
                    // makes Substring throw, and that is wrapped as a selection error.
                    this.family = receivedInformation.Substring(0, 1);
                } catch (Exception error)
                {
                    throw new Exception($"{this.K_Name}.Receive: Erro ao selecionar equipamento: '{this.address}'", error);
                }

                // lê a configução do equipamento
                try
                {
                    Thread.Sleep(1000);

                    string infoToSend = "310382";
                    Message messageToSend = new Message("CF", infoToSend);
                    this.comIO.Send(messageToSend.Buf, 1000);

                    string receivedInformation = this.Receive(1000);

                    // The reply's first two characters must parse as an integer, e.g. "04..."
                    // gives 4 tanks, and characters 2 to 7 become OFE. A reply shorter than eight
                    // characters throws.
                    this.numTanques = int.Parse(receivedInformation.Substring(0, 2));
                    this.ofe = receivedInformation.Substring(2, 6);
                } catch (Exception error)
                {
                    throw new Exception($"{this.K_Name}.Receive: Erro ao ler configuração (número de tanques) do equipamento: '{this.address}'", error);
                }
            } catch (Exception error)
            {
                throw new Exception($"{this.K_Name}.Receive: Erro ao abrir comunicação com equipamento Garviza: Porta Serial: '{this.portName}', Endereço: '{this.address}'", error);
            }
        }

        public void Close()
        {
            try
            {
                this.comIO.Close();
                this.isOpen = false;
                Console.WriteLine(this.K_NameVersion + ".Close");
            } catch (Exception error) {
                throw new Exception($"{this.K_Name}.Close: Erro ao fechar comunicação com equipamento Garviza", error);
            }
        }

        public void Send(string pCommand, string pBody, int pTimeout)
        {
            this.Send(pCommand + pBody, pTimeout);
        }

        /// <summary>
        /// The whole text goes into a single frame. ComIO.Send returns only after reading an ACK,
        /// so returning normally means the device acknowledged it.
        /// </summary>
        public void Send(string pInformation, int pTimeout)
        {
            try
            {
                if (!this.isOpen)
                {
                    this.Open();
                }

                Message messageToSend = new Message(pInformation);

                this.comIO.Send(messageToSend.Buf, pTimeout);

                Console.WriteLine($"{this.K_Name}.Send: {messageToSend.ToString()}");

            } catch (Exception error)
            {
                throw new Exception($"{this.K_Name}.Send: Erro ao enviar mensagen", error);
            }
        }

        public string Receive(int pTimeout)
        {
            try
            {
                string receivedInformation = "";
                Message receivedMessage;
                // Each frame's body is appended whole, including its last character, so a frame
                // that ends in SOH leaves that character in the joined text between parts.
                do
                {
                    byte[] receivedMessageBuffer = this.comIO.Receive(pTimeout);
                    receivedMessage = new Message(receivedMessageBuffer);
                    receivedInformation += receivedMessage.Body;

                    Console.WriteLine($"{this.K_Name}.Receive: {receivedMessage.ToString()}");

                } while (receivedMessage.Next);

                return receivedInformation;
            } catch (Exception error) {
                throw new Exception($"{this.K_Name}.Receive: Erro ao receber mensagen", error);
            }
        }
    }
}
