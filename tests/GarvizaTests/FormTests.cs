using System;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

using Xunit;

namespace Garviza.Communication.Tests
{
    // Os trabalhos do formulário que não precisam de uma conexão aberta antes
    [Collection("Garviza")]
    public class FormTests
    {
        [Fact]
        public void Start_ListsTheTypesWithCommunicationDisabled()
        {
            using (Formulario formulario = new Formulario())
            {
                Assert.Equal("Teste de Comunicação Garviza", formulario.Form.Text);
                // Assert.Equal compares the combo's items in sequence, so their order matters too.
                Assert.Equal(new[] { "ELET1", "MT1", "MTV1" }, formulario.Campo<ComboBox>("cbType").Items.Cast<string>());
                Assert.False(formulario.Campo<GroupBox>("gbCommuniction").Enabled);
            }
        }

        [Fact]
        public void OpenAndClose_ListTheMessagesOfTheType()
        {
            using (Formulario formulario = new Formulario())
            {
                formulario.Abre(Equipamentos.PortaA, "MT1");
                Assert.True(formulario.Campo<GroupBox>("gbCommuniction").Enabled);
                // LS appears only for MTV1. Its absence under MT1 and its presence after reopening
                // as MTV1 show that the message list is rebuilt on each Open.
                Assert.DoesNotContain("LS", formulario.Campo<ComboBox>("cbMessage").Items.Cast<string>());

                formulario.Clica("btCreate");
                Assert.Equal("Open", formulario.Campo<Button>("btCreate").Text);
                Assert.False(formulario.Campo<GroupBox>("gbCommuniction").Enabled);

                formulario.Abre(Equipamentos.PortaA, "MTV1");
                Assert.Contains("LS", formulario.Campo<ComboBox>("cbMessage").Items.Cast<string>());
            }
        }

        [Fact]
        public void ConnectAndDisconnect_FillAndClearOfeAndTanques()
        {
            using (Formulario formulario = new Formulario())
            {
                formulario.Conecta(Equipamentos.PortaA, "MT1");
                // An empty log shows that connecting writes nothing when the address and family
                // match.
                Assert.Equal("", formulario.Log);
                Assert.Equal("004711", formulario.Campo<TextBox>("txOfe").Text);
                Assert.Equal("03", formulario.Campo<TextBox>("txTanques").Text);

                formulario.Clica("btConnect");
                Assert.Equal("Connect", formulario.Campo<Button>("btConnect").Text);
                Assert.Equal("", formulario.Campo<TextBox>("txOfe").Text);
                Assert.Equal("", formulario.Campo<TextBox>("txTanques").Text);
            }
        }

        [Fact]
        public void Connect_WarnsWhenTheFamilyDiffersFromTheType()
        {
            using (Formulario formulario = new Formulario())
            {
                formulario.Conecta(Equipamentos.PortaA, "MTV1");
                Assert.Contains("A Familia de equipamento conectado não confere com o escolhido !! Equipamento: Familia MT - Escolhido: MTV1", formulario.Log);
            }
        }

        [Fact]
        public void Connect_ToADeviceAtAnotherAddress_ShowsTheError()
        {
            using (Formulario formulario = new Formulario())
            {
                formulario.Conecta(Equipamentos.PortaEndereco02, "MT1");
                Assert.Contains("Connect Error", formulario.Log);
                Assert.Contains("Erro ao selecionar equipamento: '1'", formulario.Log);
                Assert.Equal("Connect", formulario.Campo<Button>("btConnect").Text);
            }
        }

        [Fact]
        public void FamilyB_MtAndLs_ShowTheMtv1RecordAndTheSensors()
        {
            using (Formulario formulario = new Formulario())
            {
                formulario.Conecta(Equipamentos.PortaB, "MTV1");

                string mt = formulario.Envia("MT");
                Assert.Contains("Identificação Produto...........: GASOLINA   ", mt);
                Assert.Contains("Coeficiente de Expansão Termica.: 001200", mt);
                Assert.Contains("Volume Complementar.............: 017500", mt);
                Assert.Contains("Volume medido a 20oC............: 012400", mt);
                Assert.Contains("Altura do produto no tanque.....: 001530", mt);

                string ls = formulario.Envia("LS");
                Assert.Contains("RBAR-1: Ativo", ls);
                Assert.Contains("Sensor[04]: Vazamento", ls);
                Assert.Contains("RBAR-2: Inativo", ls);
                Assert.Contains("Sensor[31]: Cabo aberto", ls);
            }
        }
    }

    // O formulário ligado ao equipamento A (MT1), partilhado pelos testes de mensagens
    public class FormularioConectado : Formulario
    {
        /// <summary>
        /// Connects in the constructor so the class fixture hands MessageTests an already connected
        /// window. The inherited Dispose disconnects and closes it.
        /// </summary>
        public FormularioConectado()
        {
            this.Conecta(Equipamentos.PortaA, "MT1");
        }
    }

    [Collection("Garviza")]
    public class MessageTests : IClassFixture<FormularioConectado>
    {
        /// <summary>
        /// Computed once when the class loads, in the invariant culture, so the separator is always
        /// a literal '/'.
        /// </summary>
        private static readonly string K_Hoje = DateTime.Today.ToString("dd/MM/yy", CultureInfo.InvariantCulture);

        private FormularioConectado formulario;

        public MessageTests(FormularioConectado pFormulario)
        {
            this.formulario = pFormulario;
        }

        [Fact]
        public void IDs_SelectsAndIdentifiesTheDevice()
        {
            string log = this.formulario.Envia("IDs");
            Assert.Contains("tx: ID01", log);
            Assert.Contains("Sistema.: Familia MT", log);
            Assert.Contains("Endereço: 01", log);
            Assert.Contains("Versão..: 12", log);
        }

        [Fact]
        public void IDi_IdentifiesTheSelectedDevice()
        {
            string log = this.formulario.Envia("IDi");
            Assert.Contains("tx: ID" + Environment.NewLine, log);
            Assert.Contains("Sistema.: Familia MT", log);
        }

        [Fact]
        public void MT_MeasuresTankOne()
        {
            string log = this.formulario.Envia("MT");
            Assert.Contains("Número do Tanque.....: 001", log);
            Assert.Contains("Densidade do Produto.: 0750", log);
            Assert.Contains("Identificação Produto: 03", log);
            Assert.Contains("Capacidade do Tanque.: 030000", log);
            Assert.Contains("Volume Medido........: 012500", log);
            Assert.Contains("Volume Complementar..: 017500", log);
            Assert.Contains("Data da Leitura......: " + K_Hoje, log);
            Assert.Contains("Unidade apresentação.: Litros", log);
        }

        [Fact]
        public void MA_ShowsEveryEnabledTank()
        {
            string log = this.formulario.Envia("MA");
            Assert.Contains("Número do Tanque.....: 001", log);
            Assert.Contains("Número do Tanque.....: 002", log);
            Assert.Contains("Unidade apresentação.: Kilo", log);
            Assert.DoesNotContain("Número do Tanque.....: 003", log);
            Assert.DoesNotContain("Error", log);
        }

        [Fact]
        public void ARThenLR_ReadTheClockThatWasSet()
        {
            string dia = "Dia da Semana..: " + new[] { "Dom", "Seg", "Ter", "Qua", "Qui", "Sex", "Sab" }[(int)DateTime.Today.DayOfWeek];

            string ar = this.formulario.Envia("AR");
            Assert.Contains("Data Atual.....: " + K_Hoje, ar);
            Assert.Contains(dia, ar);

            string lr = this.formulario.Envia("LR");
            Assert.Contains("tx: LR", lr);
            Assert.Contains("Data Atual.....: " + K_Hoje, lr);
            Assert.Contains(dia, lr);
        }

        [Fact]
        public void CF_ShowsTheConfiguration()
        {
            string log = this.formulario.Envia("CF");
            Assert.Contains("Número de Tanque.: 03", log);
            Assert.Contains("Número da OFE....: 004711", log);
            Assert.Contains("Tipo de Medidor..: Industrial", log);
        }

        [Fact]
        public void LM_ShowsTheLastMeasurement()
        {
            string mt = this.formulario.Envia("MT");
            // The 32 characters take the label with its time. Finding the same text in LM shows
            // that LM reported the measurement MT just stored.
            string hora = mt.Substring(mt.IndexOf("Hora da Leitura"), 32);

            string lm = this.formulario.Envia("LM");
            Assert.Contains("tx: LM01", lm);
            Assert.Contains(hora, lm);
            Assert.Contains("Volume Medido........: 012500", lm);
        }

        [Fact]
        public void MP_ShowsTodaysMeasurements()
        {
            this.formulario.Envia("MT");

            string log = this.formulario.Envia("MP");
            Assert.Contains("Data da Medição..: " + K_Hoje, log);
            Assert.Contains("Volume Medido....: 012500", log);
            Assert.Contains("Número do Tanque.: 001", log);
        }

        [Fact]
        public void Clean_EmptiesTheLog()
        {
            this.formulario.Envia("IDi");
            this.formulario.Clica("btClean");
            // Checked against the whole log, not an Envia delta, so it also shows that earlier
            // tests' output in this shared window is gone.
            Assert.Equal("", this.formulario.Log);
        }
    }
}
