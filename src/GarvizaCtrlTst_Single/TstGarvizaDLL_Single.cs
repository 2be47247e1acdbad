/*
 * Runs a Windows Forms test bench that talks to a single Garviza unit over a serial port through
 * the Comm class, sending one chosen command at a time and printing the decoded reply. The user
 * works in a fixed order: pick a port and equipment type and press Open to construct the Comm
 * object, press Connect to open it and read the OFE and tank count, then pick a message and press
 * Send. Open and Connect toggle their action by their own caption, and they and Send disable their
 * button while running and re-enable it in finally. Each Msg method builds a command string, sends
 * it, receives the reply and hands it to a Formata decoder that slices fixed-width fields by
 * position; all output, including exception chains, goes through Display into txMessage.
 */
using System;
using System.IO.Ports;
using System.Windows.Forms;

using Garviza.Communication;
using Garviza.Communication.Components;

namespace Garviza.Communication.Test
{
    public partial class TstGarvizaDLL_Single : Form
    {
        #region Constants
        
        /// <summary>
        /// Texts for the three device error codes that MsgError recognizes: index 0 for TI, 1 for
        /// NH and 2 for SL.
        /// </summary>
        private string[] K_MsgError = { "Número do tanque inválido",
                                        "Tanque não habilitado",
                                        "Nâo há medição para a data"  };

        /// <summary>
        /// Weekday abbreviations indexed by the digit the device returns, 0 for Sunday through 6
        /// for Saturday; MsgAR sends the same numbering because it casts DayOfWeek, where Sunday is
        /// 0.
        /// </summary>
        private string[] K_DiaSemana = { "Dom", "Seg", "Ter", "Qua", "Qui", "Sex", "Sab" };

        /// <summary>
        /// Index 0 is shown for RBAR state "A", index 1 for anything else.
        /// </summary>
        private string[] K_EstadoRbar = { "Ativo", "Inativo" };

        /// <summary>
        /// Sensor states in the order of device codes 1 to 4; the last entry covers every other
        /// code.
        /// </summary>
        private string[] K_EstadoSensor = { "Cabo em curto-circuito", "Sensor normal", "Vazamento", "Cabo aberto", "Inválido" };
        
        /// <summary>
        /// Commands offered for the MT1 type; btSend_Click maps each entry to a Msg method by exact
        /// string match.
        /// </summary>
        private string[] K_MsgMt1   = { "IDs",              
                                "IDi",
                                "MT",
                                "MA",
                                "AR",
                                "LR",
                                "CF",
                                "LM",
                                "MP" };

            /// <summary>
            /// Same nine commands as the MT1 list, offered for the ELET1 type.
            /// </summary>
            private string[] K_MsgElet1= { "IDs",              
                                "IDi",
                                "MT",
                                "MA",
                                "AR",
                                "LR",
                                "CF",
                                "LM",
                                "MP" };

            /// <summary>
            /// The nine shared commands plus LS, so the sensor-state read is offered only when the
            /// selected type index matches neither ELET1 nor MT1.
            /// </summary>
            private string[] K_MsgMtv1   = { "IDs",              
                                "IDi",
                                "MT",
                                "MA",
                                "AR",
                                "LR",
                                "CF",
                                "LM",
                                "MP",
                                "LS" };

        #endregion

        #region Attributes

        /// <summary>
        /// Null until Open builds it and set back to null on Close. The Connect, Send and Msg code
        /// uses it without a null check; the control enabling keeps those paths unreachable until
        /// Open has run.
        /// </summary>
        private Comm garviza;

        #endregion

        #region Constructor/Destructor

        /// <summary>
        /// Leaves only port, type, Open and Exit usable; the other controls are enabled step by
        /// step by btCreate_Click and btConnect_Click.
        /// </summary>
        public TstGarvizaDLL_Single()
        {
            InitializeComponent();

            // Habilita / Desabilita Componentes do TestCommunication
            gbCommuniction.Enabled = false;
            // These stay disabled even after Open enables the group box, until Connect succeeds.
            cbMessage.Enabled = false;
            btSend.Enabled = false;

            // Obtém a lista de Portas Seriais disponíveis no IPC
            cbCom.DataSource = SerialPort.GetPortNames();

            // Obtém a lista de Tipos de Equipamentos disponíveis
            cbType.DataSource = Enum.GetNames(typeof(eType));
        }

        #endregion

        #region Events

        /// <summary>
        /// Toggles between building and discarding the Comm object, choosing the branch by the
        /// button caption. Building does not open the port; that is left to btConnect_Click. The
        /// caption changes only as the last step of each branch.
        /// </summary>
        private void btCreate_Click(object sender, EventArgs e)
        {
            // Disabled while working so a second click cannot start the toggle again before it
            // finishes; finally re-enables it on success and failure alike.
            btCreate.Enabled = false;
        
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                // Verifica se o objeto Garviza deve ser criado
                if (btCreate.Text == "Open")
                {
                    // Cria o objeto Garviza
                    garviza = new Comm((eType)Enum.Parse(typeof(eType), cbType.Text), 1, cbCom.Text);
                    
                    // Inicializa a combobox do Messages
                    cbMessage.DataSource = (cbType.SelectedIndex == (int)eType.ELET1 ? K_MsgElet1 : cbType.SelectedIndex == (int)eType.MT1 ? K_MsgMt1 : K_MsgMtv1);

                    // Desabilida as opções de Comunicação
                    cbCom.Enabled = false;
                    // Port and type are locked while the object exists, since it was constructed
                    // from them. The message list above comes from comparing the selected type
                    // index with the eType values: ELET1 and MT1 get their own lists and any other
                    // index the MTV1 list.
                    cbType.Enabled = false;
                    gbCommuniction.Enabled = true;

                    // Atualiza o rótulo do botão
                    btCreate.Text = "Close";
                }
                else
                {
                    // Chama o dispose do objeto
                    if (garviza != null) garviza.Close();
                    // Dropping the reference means a later Open always constructs a fresh object
                    // from the current port and type selections.
                    garviza = null;
                    
                    // Habilita as opções de Comunicação
                    cbCom.Enabled = true;
                    cbType.Enabled = true;
                    gbCommuniction.Enabled = false;

                    // Atualiza o rótulo do botão
                    btCreate.Text = "Open";
                }
            }
            catch (Exception ex)
            {
                // The caption still names the attempted action here, so a throwing Enum.Parse or
                // constructor is reported as "Open Error" and the button keeps reading Open.
                Display(string.Format("{0} Error", btCreate.Text), ex);
            }
            finally
            {
                btCreate.Enabled = true;
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Opens or closes the link held in garviza, branch chosen by caption. Connecting requires
        /// that Open has already built the object; while connected btCreate is disabled, so the
        /// object cannot be discarded with the link still open.
        /// </summary>
        private void btConnect_Click(object sender, EventArgs e)
        {
            btConnect.Enabled = false;

            Cursor.Current = Cursors.WaitCursor;
            try
            {
                // Verifica se o objeto Garviza deve ser conectado
                if (btConnect.Text == "Connect")
                {
                    // Opening comes first because OFE, NumeroTanques and Family are read from the
                    // object right after.
                    garviza.Open();

                    // Obtém OFE e Numero de Tanques
                    txOfe.Text = garviza.OFE.Trim();
                    // Two-digit format, so a count of 3 shows as 03.
                    txTanques.Text = garviza.NumeroTanques.ToString("00");
                    
                    // Verifica se a Familia do Equipamento conectado é compativel com a Familia Escolhida
                    if (!(( (garviza.Family == "A") && 
                            ((cbType.SelectedIndex == (int)eType.ELET1) || (cbType.SelectedIndex == (int)eType.MT1))) ||
                        (   (garviza.Family == "B") && 
                            (cbType.SelectedIndex == (int)eType.MTV1))))
                    {
                        // Accepted pairs are family A with ELET1 or MT1, and family B with MTV1. A
                        // mismatch is only reported; the handler goes on and enables sending
                        // anyway. Familia labels A as MT and any other first character as MV.
                        Display( string.Format( "A Familia de equipamento conectado não confere com o escolhido !! Equipamento: {0} - Escolhido: {1}", Familia(garviza.Family), cbType.Text));
                    }

                    // Desabilida as opções de Comunicação
                    btCreate.Enabled = false;
                    // Sending becomes possible only here, after a successful open.
                    cbMessage.Enabled = true;
                    btSend.Enabled = true;

                    // Atualiza o rótulo do botão
                    btConnect.Text = "Disconnect";
                }
                else
                {
                    // If Close throws, the fields below are not cleared and the caption stays
                    // Disconnect, so the user can try again.
                    garviza.Close();

                    // Limpa o OFE e Numero de Tanques
                    txOfe.Text = "";
                    txTanques.Text = "";

                    // Habilita as opções de Comunicação
                    btCreate.Enabled = true;
                    cbMessage.Enabled = false;
                    btSend.Enabled = false;

                    // Atualiza o rótulo do botão
                    btConnect.Text = "Connect";
                }
            }
            catch (Exception ex)
            {
                Display(string.Format("{0} Error", btConnect.Text), ex);
            }
            finally
            {
                Cursor.Current = Cursors.Default;
                btConnect.Enabled = true;
            }
        }

        /// <summary>
        /// Runs one request/response exchange for the selected command. Connect is disabled as well
        /// as Send so the link cannot be closed in the middle of an exchange.
        /// </summary>
        private void btSend_Click(object sender, EventArgs e)
        {
            btConnect.Enabled = false;
            btSend.Enabled = false;

            Cursor.Current = Cursors.WaitCursor;
            try
            {
                // Realiza o envio da messagem selecionada e obtém a respectiva resposta
                switch (cbMessage.SelectedValue as string)
                {
                    // Cases must match the strings in the K_Msg lists exactly; a value matching no
                    // case sends nothing.
                    case "IDs": MsgIDSelect(); break;
                    case "IDi": MsgIDIdentification(); break;
                    case "MT": MsgMT(); break;
                    case "MA": MsgMA(); break;
                    case "AR": MsgAR(); break;
                    case "LR": MsgLR(); break;
                    case "CF": MsgCF(); break;
                    case "LM": MsgLM(); break;
                    case "MP": MsgMP(); break;
                    case "LS": MsgLS(); break;
                }
            }
            catch (Exception ex)
            {
                // Each Msg method catches and displays its own exceptions, so this catch sees only
                // what escapes them, such as a failure while displaying.
                Display("Send/Receive Error", ex);
            }
            finally
            {
                Cursor.Current = Cursors.Default;
                btConnect.Enabled = true;
                btSend.Enabled = true;
            }
        }

        /// <summary>
        /// Clears only the output box; the link and selections are untouched.
        /// </summary>
        private void btClean_Click(object sender, EventArgs e)
        {
            txMessage.Text = "";
        }

        private void btExit_Click(object sender, EventArgs e)
        {
            Close();
        }
        #endregion

        #region Form Methods

        /// <summary>
        /// Every output line passes through here; appending and then scrolling keeps the newest
        /// text in view.
        /// </summary>
        private void Display(string pMessage)
        {
            txMessage.AppendText(pMessage + Environment.NewLine);
            txMessage.ScrollToCaret();
        }

        /// <summary>
        /// Flattens an exception chain into one block: the caption, then each message from
        /// outermost to innermost on its own line prefixed with "  - ". An exception with one inner
        /// exception gives the caption plus two indented lines.
        /// </summary>
        private void Display(string pMessage, Exception pEx)
        {
            string msg = pMessage + Environment.NewLine;
            
            Exception inner = pEx;
            while (inner != null)
            {
                msg = msg + "  - " + inner.Message + Environment.NewLine;
                inner = inner.InnerException;
            }

            Display(msg);
        }

        /// <summary>
        /// Only the first character is examined: 'A' gives the MT family label, anything else the
        /// MV label; an empty string throws IndexOutOfRangeException.
        /// </summary>
        private string Familia(string pFamilia)
        {
            return (pFamilia[0] == 'A' ? "Familia MT" : "Familia MV");
        }

        /// <summary>
        /// Splits six characters HHmmss with colons, e.g. 143005 becomes 14:30:05; fewer than six
        /// characters make Substring throw.
        /// </summary>
        private string Hora(string pHora)
        {
            return pHora.Substring(0, 2) + ":" + pHora.Substring(2, 2) + ":" + pHora.Substring(4, 2);
        }

        /// <summary>
        /// Same 2-2-2 split with slashes, e.g. 123456 becomes 12/34/56; MsgAR and MsgMP send dates
        /// in ddMMyy order.
        /// </summary>
        private string Data(string pData)
        {
            return pData.Substring(0, 2) + "/" + pData.Substring(2, 2) + "/" + pData.Substring(4, 2);
        }

        /// <summary>
        /// 'P' as first character means kilos; anything else is shown as litres.
        /// </summary>
        private string Unidade(string pUnidade)
        {
            return (pUnidade[0] == 'P' ? "Kilo" : "Litros");
        }

        /// <summary>
        /// Parses the first character as a digit and indexes K_DiaSemana; a non-digit makes
        /// int.Parse throw and a digit above 6 is out of range, both ending in the calling Msg
        /// method's catch.
        /// </summary>
        private string DiaSemana(string pDiaSemana)
        {
            return K_DiaSemana[int.Parse(pDiaSemana.Substring(0, 1))];
        }

        /// <summary>
        /// '0' means an industrial meter, any other character a station meter.
        /// </summary>
        private string TipoMedidor(string pTipoMedidor)
        {
            return (pTipoMedidor[0] == '0' ? "Industrial" : "Posto");
        }

        /// <summary>
        /// Maps codes 1 to 4 onto K_EstadoSensor entries 0 to 3; anything else, including more than
        /// one character, falls to index 4.
        /// </summary>
        private string EstadoSensor(string pEstadoSensor)
        {
            int index;
            if (pEstadoSensor == "1") index = 0;
            else if (pEstadoSensor == "2") index = 1;
            else if (pEstadoSensor == "3") index = 2;
            else if (pEstadoSensor == "4") index = 3;
            else index = 4;

            return K_EstadoSensor[index];
        }

        /// <summary>
        /// Only an exact "A" counts as active.
        /// </summary>
        private string EstadoRbar(string pEstadoRbar)
        {
            return (pEstadoRbar == "A" ? K_EstadoRbar[0] : K_EstadoRbar[1]);
        }

        /// <summary>
        /// Decodes one or more MT1 tank records of 40 characters each: tank 3, density 4, product
        /// 2, capacity 6, measured volume 6, complementary volume 6, time 6, date 6, unit 1. After
        /// each record the next character is read; if it equals Components.Message.K_SOH another
        /// record follows, otherwise decoding stops. Past the end of the string that character is
        /// taken as 0.
        /// </summary>
        private string FormataLeituraTanqueMt1(string pInformacao)
        {
            string info = "";

            byte pc = 0;
            int index = 0;
            do
            {
               // A slot is an error when three or fewer characters remain or it starts with 'E';
               // MsgError then reads a three-character code such as ETI.
               if (pInformacao.Length - index <= 3  || pInformacao[index] == 'E')
               {
                    info = info + "rx: " + MsgError(pInformacao, index);
                    // Skips the three-character code; when the code reaches the end of the string,
                    // index advances only 2.
                    index += ((index + 3) >= pInformacao.Length ? 2 : 3);
               }
               else
               {
                    // Fields are read at fixed offsets, so a record shorter than 40 characters
                    // makes Substring throw, which the calling Msg method catches and displays.
                    info = info + "rx:" + Environment.NewLine;
                    info = info + "    Número do Tanque.....: " + pInformacao.Substring(index, 3) + Environment.NewLine;
                    index += 3;
                    info = info + "    Densidade do Produto.: " + pInformacao.Substring(index, 4) + Environment.NewLine;
                    index += 4;
                    info = info + "    Identificação Produto: " + pInformacao.Substring(index, 2) + Environment.NewLine;
                    index += 2;
                    info = info + "    Capacidade do Tanque.: " + pInformacao.Substring(index, 6) + Environment.NewLine;
                    index += 6;
                    info = info + "    Volume Medido........: " + pInformacao.Substring(index, 6) + Environment.NewLine;
                    index += 6;
                    info = info + "    Volume Complementar..: " + pInformacao.Substring(index, 6) + Environment.NewLine;
                    index += 6;
                    info = info + "    Hora da Leitura......: " + Hora(pInformacao.Substring(index, 6)) + Environment.NewLine;
                    index += 6;
                    info = info + "    Data da Leitura......: " + Data(pInformacao.Substring(index, 6)) + Environment.NewLine;
                    index += 6;
                    info = info + "    Unidade apresentação.: " + Unidade(pInformacao.Substring(index, 1)) + Environment.NewLine;
                    index++;
                }
                
                // Reads the separator after the record; the index++ below steps past it so the
                // next pass starts at the following record.
                pc = (byte)(index < pInformacao.Length ? pInformacao[index] : 0);
                index++;
            }
            while (pc == Components.Message.K_SOH);

            return info;
        }

        /// <summary>
        /// MTV1 variant of the tank decoder, with the same separator loop and error handling but
        /// 67-character records: tank 3, product id 11, thermal expansion coefficient 6, density 4,
        /// then capacity, measured volume, complementary volume, volume at 20 °C, product height,
        /// time and date at 6 each, and unit 1.
        /// </summary>
        private string FormataLeituraTanqueMtv1(string pInformacao)
        {
            string info="";

            byte pc = 0;
            int index = 0;
            do
            {
                if (pInformacao.Length - index <= 3 || pInformacao[index] == 'E')
                {
                    info = info + "rx: " + MsgError(pInformacao, index);
                    index += ((index + 3) >= pInformacao.Length ? 2 : 3);
                }
                else
                {
                    info = info + "rx:" + Environment.NewLine;
                    info = info + "    Número do Tanque................: " + pInformacao.Substring(index, 3) + Environment.NewLine;
                    index += 3;
                    info = info + "    Identificação Produto...........: " + pInformacao.Substring(index, 11) + Environment.NewLine;
                    index += 11;
                    info = info + "    Coeficiente de Expansão Termica.: " + pInformacao.Substring(index, 6) + Environment.NewLine;
                    index += 6;
                    info = info + "    Densidade do Produto............: " + pInformacao.Substring(index, 4) + Environment.NewLine;
                    index += 4;
                    info = info + "    Capacidade do Tanque............: " + pInformacao.Substring(index, 6) + Environment.NewLine;
                    index += 6;
                    info = info + "    Volume Medido...................: " + pInformacao.Substring(index, 6) + Environment.NewLine;
                    index += 6;
                    info = info + "    Volume Complementar.............: " + pInformacao.Substring(index, 6) + Environment.NewLine;
                    index += 6;
                    info = info + "    Volume medido a 20oC............: " + pInformacao.Substring(index, 6) + Environment.NewLine;
                    index += 6;
                    info = info + "    Altura do produto no tanque.....: " + pInformacao.Substring(index, 6) + Environment.NewLine;
                    index += 6;
                    info = info + "    Hora da Leitura.................: " + Hora(pInformacao.Substring(index, 6)) + Environment.NewLine;
                    index += 6;
                    info = info + "    Data da Leitura.................: " + Data(pInformacao.Substring(index, 6)) + Environment.NewLine;
                    index += 6;
                    info = info + "    Unidade apresentação............: " + Unidade(pInformacao.Substring(index, 1)) + Environment.NewLine;
                    index++;
                }

                // Same separator check as in the MT1 decoder.
                pc = (byte)(index < pInformacao.Length ? pInformacao[index] : 0);
                index++;
            }
            while (pc == Components.Message.K_SOH);

            return info;
        }

        /// <summary>
        /// Decodes scheduled-reading records of 21 characters each, time 6, date 6, measured volume
        /// 6 and tank 3, chained by K_SOH like the tank records; no unit field ends these records.
        /// </summary>
        private string FormataLeituraProgramada(string pInformacao)
        {
            string info = "";

            byte pc = 0;
            int index = 0;
            do
            {
                if (pInformacao.Length - index <= 3 || pInformacao[index] == 'E')
                {
                    info = info + "rx: " + MsgError(pInformacao, index);
                    index += ((index + 3) >= pInformacao.Length ? 2 : 3);
                }
                else
                {
                    info = info + "rx:" + Environment.NewLine;
                    info = info + "    Hora da Medição..: " + Hora(pInformacao.Substring(index, 6)) + Environment.NewLine;
                    index += 6;
                    info = info + "    Data da Medição..: " + Data(pInformacao.Substring(index, 6)) + Environment.NewLine;
                    index += 6;
                    info = info + "    Volume Medido....: " + pInformacao.Substring(index, 6) + Environment.NewLine;
                    index += 6;
                    info = info + "    Número do Tanque.: " + pInformacao.Substring(index, 3) + Environment.NewLine;
                    index += 3;
                }

                pc = (byte)(index < pInformacao.Length ? pInformacao[index] : 0);
                index++;
            }
            while (pc == Components.Message.K_SOH);

            return info;
        }

        /// <summary>
        /// Decodes a single clock reply of 13 characters: time 6, date 6 and weekday digit 1. There
        /// is no separator loop, so only one record is read.
        /// </summary>
        private string FormataLeituraRelogio(string pInformacao)
        {
            string info = "";

            int index = 0;
            if (pInformacao.Length - index <= 3 || pInformacao[index] == 'E')
            {
                info = info + "rx: " + MsgError(pInformacao, index);
                index += ((index + 3) >= pInformacao.Length ? 2 : 3);
            }
            else
            {
                info = info + "rx:" + Environment.NewLine;
                info = info + "    Hora Atual.....: " + Hora(pInformacao.Substring(index, 6)) + Environment.NewLine;
                index += 6;
                info = info + "    Data Atual.....: " + Data(pInformacao.Substring(index, 6)) + Environment.NewLine;
                index += 6;
                info = info + "    Dia da Semana..: " + DiaSemana(pInformacao.Substring(index, 1)) + Environment.NewLine;
                index ++;
            }

            return info;
        }

        /// <summary>
        /// Decodes a configuration reply of 9 characters: tank count 2, OFE number 6, meter type 1.
        /// </summary>
        private string FormataLeituraConfiguracao(string pInformacao)
        {
            string info = "";

            int index = 0;
            if (pInformacao.Length - index <= 3 || pInformacao[index] == 'E')
            {
                info = info + "rx: " + MsgError(pInformacao, index);
                index += ((index + 3) >= pInformacao.Length ? 2 : 3);
            }
            else
            {
                info = info + "rx:" + Environment.NewLine;
                info = info + "    Número de Tanque.: " + pInformacao.Substring(index, 2) + Environment.NewLine;
                index += 2;
                info = info + "    Número da OFE....: " + pInformacao.Substring(index, 6) + Environment.NewLine;
                index += 6;
                info = info + "    Tipo de Medidor..: " + TipoMedidor(pInformacao.Substring(index, 1)) + Environment.NewLine;
                index++;
            }

            return info;
        }

        /// <summary>
        /// Decodes an identification reply of 5 characters: family 1, address 2, version 2. A reply
        /// of three characters or fewer goes to MsgError, so a valid one must be longer than that.
        /// </summary>
        private string FormataLeituraIdentificacao(string pInformacao)
        {
            string info = "";

            int index = 0;
            if (pInformacao.Length - index <= 3 || pInformacao[index] == 'E')
            {
                info = info + "rx: " + MsgError(pInformacao, index);
                index += ((index + 3) >= pInformacao.Length ? 2 : 3);
            }
            else
            {
                info = info + "rx:" + Environment.NewLine;
                info = info + "    Sistema.: " + Familia(pInformacao.Substring(index, 1)) + Environment.NewLine;
                index++;
                info = info + "    Endereço: " + pInformacao.Substring(index, 2) + Environment.NewLine;
                index += 2;
                info = info + "    Versão..: " + pInformacao.Substring(index, 2) + Environment.NewLine;
                index += 2;
            }

            return info;
        }

        /// <summary>
        /// Decodes a 34-character sensor reply made of two blocks of 17: sixteen one-character
        /// sensor states followed by an RBAR state. The first block occupies positions 0 to 16, the
        /// second 17 to 33.
        /// </summary>
        private string FormataLeituraSensor(string pInformacao)
        {
            string info = "";

            int index = 0;
            if (pInformacao.Length - index <= 3 || pInformacao[index] == 'E')
            {
                info = info + "rx: " + MsgError(pInformacao, index);
                index += ((index + 3) >= pInformacao.Length ? 2 : 3);
            }
            else
            {
                info = info + "rx:" + Environment.NewLine;

                // Leitura RBAR-1
                info = info + "RBAR-1: " + EstadoRbar(pInformacao.Substring(16, 1)) + Environment.NewLine;
                // Sensors 00 to 15 come from positions 0 to 15; the RBAR-1 state at position 16 is
                // printed before them.
                for (int i = 0; i < 16; i++)
                {
                    info = info + string.Format("Sensor[{0}]: {1}", i.ToString("00"), EstadoSensor(pInformacao.Substring(i, 1))) + Environment.NewLine;
                }

                // Leitura RBAR-2
                info = info + "RBAR-2: " + EstadoRbar(pInformacao.Substring(33, 1)) + Environment.NewLine;
                // Positions 17 to 32 are numbered 16 to 31 by subtracting 1, so numbering runs on
                // from the first block without counting the RBAR-1 character; RBAR-2 sits at
                // position 33.
                for (int i = 17; i < 33; i++)
                {
                    info = info + string.Format("Sensor[{0}]: {1}", (i - 1).ToString("00"), EstadoSensor(pInformacao.Substring(i, 1))) + Environment.NewLine;
                }
            }

            return info;
        }
        #endregion

        #region Messages Methods

        // Envia o comando de identificação do equipamento selecionado, obtém a resposta do equipamento
        // e atualiza a tela com as informações lidas
        private void MsgIDSelect()
        {
            // The address is fixed at 01, so the command sent is ID01; MsgIDIdentification sends
            // bare ID and both replies go through the same decoder.
            string address = "01";
            string selec = "ID" + address;
            
            // Envio da Mensagem IDs
            try
            {
                // The outgoing command is echoed with a tx: prefix before sending, so the log
                // shows the request even if Send or Receive then throws.
                Display("tx: " + selec);                
                // Every Msg method passes the same value to Send; the value given to Receive
                // differs by command: 1000 here, 2000 for clock, configuration and last-measure
                // reads, 20000 for MP and LS, and 30000 for MT and MA.
                garviza.Send(selec, 1000);
                string informacao = garviza.Receive(1000);

                // Exibe as informações lidas
                Display(FormataLeituraIdentificacao(informacao));
            }
            catch (Exception ex)
            {
                // Errors are labelled with the command name and shown in the log; btSend_Click
                // still re-enables its buttons afterwards.
                Display("IDs Error", ex);
            }
        }

        // Envia o comando Identification, obtém a resposta do equipamento
        // e atualiza a tela com as informações lidas
        private void MsgIDIdentification()
        {
            string identification = "ID";

            // Envio da Mensagem IDi
            try
            {
                Display("tx: " + identification);                
                garviza.Send(identification, 1000);
                string informacao = garviza.Receive(1000);

                // Exibe as informações lidas
                Display(FormataLeituraIdentificacao(informacao));
            }
            catch (Exception ex)
            {
                Display("IDi Error", ex);
            }
        }

        // Envia o comando de leitura dos dados do tanque, obtém a resposta do equipamento
        // e atualiza a tela com as informações lidas
        private void MsgMT()
        {
            // Only tank 01 is requested; the decoder's separator loop still handles a reply
            // carrying several records.
            string tank = "01";
            string leitura = "MT" + tank;

            try
            {
                // Envio da Mensagem MT
                Display("tx: " + leitura);
                garviza.Send(leitura, 1000);
                string informacao = garviza.Receive(30000);

                // Realiza o parse da string de informações retornada pelo equipamento
                if (garviza.Type == eType.MTV1)
                {
                    // The decoder follows the type the Comm object reports rather than the current
                    // combo selection; MTV1 records are 67 characters, the others 40.
                    Display(FormataLeituraTanqueMtv1(informacao));
                }
                else
                {
                    Display(FormataLeituraTanqueMt1(informacao));
                }
            }
            catch (Exception ex)
            {
                Display("MT Error", ex);
            }
        }

        // Envia o comando de leitura dos dados de todos os tanques habilitados, obtém a resposta do equipamento
        // e atualiza a tela com as informações lidas
        private void MsgMA()
        {
            // Requests all tanks with no tank number; the separator loop in the decoders lets the
            // reply carry one record after another.
            string pesageTanques = "MA";

            // Envio da Mensagem MA
            try
            {
                Display("tx: " + pesageTanques);
                garviza.Send(pesageTanques, 1000);
                string informacao = garviza.Receive(30000);

                // Realiza o parse da string de informações retornada pelo equipamento
                if (garviza.Type == eType.MTV1)
                {
                    Display(FormataLeituraTanqueMtv1(informacao));
                }
                else
                {
                    Display(FormataLeituraTanqueMt1(informacao));
                }
            }
            catch (Exception ex)
            {
                Display("MA Error", ex);
            }
        }

        // Envia o comando de Ajuste de Data e hora, obtém a resposta do equipamento
        // e atualiza a tela com as informações lidas
        private void MsgAR()
        {
            // Monta a string de informações            
            DayOfWeek dayOfWeek = DateTime.Today.DayOfWeek;
            // Casting DayOfWeek gives one digit, 0 for Sunday to 6 for Saturday, matching the
            // K_DiaSemana order used to decode the reply.
            string weekDay = ((int)dayOfWeek).ToString("d");
            
            // Obtém a hora
            string hour = DateTime.Now.ToString("HHmmss");

            // Obtém a data    
            string date = DateTime.Today.ToString("ddMMyy");

            // Frame is AR, six zeros, weekday digit, HHmmss and ddMMyy, 21 characters in all; on a
            // Wednesday at 14:05:09 the part after the zeros starts 3140509.
            string ajuste = "AR" + "000000" + weekDay + hour + date;

            try
            {
                // The log shows the six zeros as asterisks; the device still receives zeros.
                Display("tx: AR******" + weekDay + hour + date); 
                garviza.Send(ajuste, 1000);
                // The reply is decoded as a clock reading, the same layout LR returns.
                string informacao = garviza.Receive(2000);

                // Exibe as informações lidas
                Display(FormataLeituraRelogio(informacao));
            }
            catch (Exception ex)
            {
                Display("AR Error", ex);
            }
        }

        // Envia o comando de leitura da hora atual do equipamento, obtém a resposta do equipamento
        // e atualiza a tela com as informações lidas
        private void MsgLR()
        {
            // Reads the clock without changing it; the reply uses the same layout as the AR reply.
            string leitura = "LR";
            
            // Envio da Mensagem LR
            try
            {
                Display("tx: " + leitura);
                garviza.Send(leitura, 1000);
                string informacao = garviza.Receive(2000);

                // Exibe as informações lidas
                Display(FormataLeituraRelogio(informacao));
            }
            catch (Exception ex)
            {
                Display("LR Error", ex);
            }
        }

        // Envia o comando de leitura da configuração do equipamento, obtém a resposta do equipamento
        // e atualiza a tela com as informações lidas
        private void MsgCF()
        {
            // Envio da Mensagem CF
            string enviado = "000000";
            // Sends CF followed by six zeros, eight characters; the log masks the zeros as MsgAR
            // does.
            string msg = "CF" + enviado;
            
            try
            {
                Display("tx: CF******");
                garviza.Send(msg, 1000);
                string informacao = garviza.Receive(2000);

                // Exibe as informações lidas
                Display(FormataLeituraConfiguracao(informacao));
            }
            catch (Exception ex)
            {
                Display("CF Error", ex);
            }
        }

        // Envia o comando de último volume medido para um tanque, obtém a resposta do equipamento
        // e atualiza a tela com as informações lidas
        private void MsgLM()
        {
            // Envio da Mensagem LM - Ultima Medição
            string tank = "01";
            // Asks for the last measurement of tank 01; the reply uses the tank record layout, so
            // it shares the MT decoders.
            string measure = "LM" + tank;
            
            try
            {
                Display("tx: " + measure);
                garviza.Send(measure, 1000);
                string informacao = garviza.Receive(2000);

                // Exibe as informações lidas
                if (garviza.Type == eType.MTV1)
                {
                    Display(FormataLeituraTanqueMtv1(informacao));
                }
                else
                {
                    Display(FormataLeituraTanqueMt1(informacao));
                }
            }
            catch (Exception ex)
            {
                Display("LM Error", ex);
            }
        }

        // Envia o comando de última leitura programada para a data atual, obtém a resposta do equipamento
        // e atualiza a tela com as informações lidas
        private void MsgMP()
        {
            // Envio da Mensagem MP
            string date = DateTime.Today.ToString("ddMMyy");
            // Appends today's date as ddMMyy, so the command is eight characters and always asks
            // for the current day.
            string leituraProg = "MP" + date;
            
            try
            {
                Display("tx: " + leituraProg);
                garviza.Send(leituraProg, 1000);
                string informacao = garviza.Receive(20000);

                // Exibe as informações lidas
                Display(FormataLeituraProgramada(informacao));
            }
            catch (Exception ex)
            {
                Display("MP Error", ex);
            }
        }

        // Envia o comando leitura do estado dos sensores
        // e atualiza a tela com as informações lidas
        private void MsgLS()
        {
            // Envio da Mensagem LS - Estado Dos Sensores
            string leitura = "LS";
            
            try
            {
                Display("tx: " + leitura);
                // Reachable only from the MTV1 message list, the one list that contains LS.
                garviza.Send(leitura, 1000);
                string informacao = garviza.Receive(20000);

                // Exibe as informações lidas
                Display(FormataLeituraSensor(informacao));
            }
            catch (Exception ex)
            {
                Display("LS Error", ex);
            }
        }

        /// <summary>
        /// Formats the error slot starting at pIndex. When fewer than three characters remain, the
        /// whole response is quoted as the code. Otherwise characters 1 and 2 of the
        /// three-character code pick the text, e.g. ETI gives 'ETI' - Número do tanque inválido,
        /// and an unknown pair gives the invalid-code text. The result ends in CRLF, and Display
        /// adds another line break.
        /// </summary>
        private string MsgError(string pResp, int pIndex)
        {
            string err_msg = "";

            // Verifica se há erro na mensagem recebida
            string err_code;
            if ((pIndex + 3) > pResp.Length)
            {
                err_msg = "Mensage de erro inválida";
                err_code = pResp;
            }
            else
            {
                // Obtém o numero do erro
                err_code = pResp.Substring(pIndex, 3);

                // Obtém o erro 
                string erro_garviza = pResp.Substring(pIndex + 1, 2);
                if (erro_garviza == "TI") err_msg = K_MsgError[0];
                else if (erro_garviza == "NH") err_msg = K_MsgError[1];
                else if (erro_garviza == "SL") err_msg = K_MsgError[2];
                else err_msg = "Código de erro inválido";
            }

            return string.Format("'{0}' - {1}\r\n", err_code, err_msg);
        }
        #endregion
    }
}

namespace Garviza.Communication.Test
{
    /// <summary>
    /// Entry point that runs the test form on the UI thread.
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// Windows Forms needs a single-threaded apartment on the UI thread for COM-based features
        /// such as the clipboard, drag and drop and common dialogs.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            // Must run before the first window is created, so it comes before the form is
            // constructed.
            Application.SetCompatibleTextRenderingDefault(false);
            // Blocks until the form closes; the Exit button ends the run by closing it.
            Application.Run(new TstGarvizaDLL_Single());
        }
    }
}
