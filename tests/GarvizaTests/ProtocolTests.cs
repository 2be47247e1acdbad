/*
 * Checks the framing and parsing rules of Message and ComIO, using the bare socat pair for
 * link-level failures. It also calls the form's private record parsers by reflection with
 * hand-written replies, covering error codes and short or unterminated records.
 */
using System;
using System.Reflection;
using System.Threading.Tasks;

using Garviza.Communication.Components;
using Garviza.Communication.Test;
using Xunit;

namespace Garviza.Communication.Tests
{
    // As regras do protocolo em que os trabalhos se apoiam
    [Collection("Garviza")]
    public class ProtocolTests
    {
        [Fact]
        public void Message_FramesCodeAndBodyBetweenStxAndEtxWithTheLrc()
        {
            Message message = new Message("MT", "01");

            // LRC = 'M' ^ 'T' ^ '0' ^ '1' ^ <etx>
            Assert.Equal(new byte[] { 0x02, 0x4D, 0x54, 0x30, 0x31, 0x03, 0x1B }, message.Buf);
            Assert.Equal(0x1B, message.LRC);
            Assert.Equal("MT", message.Code);
            Assert.Equal("01", message.Body);
        }

        [Fact]
        public void Message_NextOnlyWhenTheBodyEndsInSoh()
        {
            // Each frame is built and then parsed again from its bytes, so Next is decided by the
            // parsing constructor. 0x01 is <soh>, and a body ending in \r gives false.
            Assert.True(new Message(new Message("MA", "001\x01").Buf).Next);
            Assert.False(new Message(new Message("MA", "001\r").Buf).Next);
        }

        [Fact]
        public async Task ComIO_WrongLrc_TheReceiverAnswersNckAndBothSidesFail()
        {
            using (ComIO tx = new ComIO(Equipamentos.PortaX))
            using (ComIO rx = new ComIO(Equipamentos.PortaY))
            {
                tx.Open();
                rx.Open();
                byte[] frame = new Message("MT", "01").Buf;
                // 0x1C replaces the correct LRC 0x1B, so the receiver finds a mismatch.
                frame[frame.Length - 1] = 0x1C;

                // Receive starts on another task first, so the receiver is already reading when
                // the sender writes and waits for its answer.
                Task<Exception> recebe = Task.Run(() => Record.Exception(() => rx.Receive(5000)));
                Exception envio = Record.Exception(() => tx.Send(frame, 1000));

                Assert.Equal("ComIO." + Equipamentos.PortaX + ".TX: Recebido - <nck>", envio.InnerException.Message);
                Assert.EndsWith("RX: Transmitido - <nck>: Recebido: 1C, Calculado: 1B", (await recebe).InnerException.Message);
            }
        }

        [Fact]
        public void ComIO_Send_WithoutAnswer_TimesOut()
        {
            using (ComIO tx = new ComIO(Equipamentos.PortaY))
            {
                tx.Open();
                // No ComIO reads the other end of the pair in this test, so no answer comes back
                // within 500 ms.
                Exception envio = Record.Exception(() => tx.Send(new Message("LR").Buf, 500));
                Assert.EndsWith("TX: Timeout", envio.Message);
            }
        }

        [Theory]
        [InlineData("ETI", "Número do tanque inválido")]
        [InlineData("ENH", "Tanque não habilitado")]
        [InlineData("ESL", "Nâo há medição para a data")]
        public void ErrorRecords_ShowTheirMessageInTheLog(string pErro, string pMensagem)
        {
            using (Formulario formulario = new Formulario())
            {
                MethodInfo parser = typeof(TstGarvizaDLL_Single).GetMethod("FormataLeituraTanqueMt1", BindingFlags.NonPublic | BindingFlags.Instance);
                // Each error code is passed with the \r that ends the last record of a reply.
                Assert.Equal($"rx: '{pErro}' - {pMensagem}\r\n", parser.Invoke(formulario.Form, new object[] { pErro + "\r" }));
            }
        }

        /// <summary>
        /// The first reply is a family A tank record without its closing \r. The second is a
        /// two-character code, and the third is a programmed-measurement record, also unterminated.
        /// Each must still yield readable log text.
        /// </summary>
        [Theory]
        [InlineData("FormataLeituraTanqueMt1", "001075003030000012500017500193232111226L", "Unidade apresentação.: Litros")]
        [InlineData("FormataLeituraTanqueMtv1", "ET", "rx: 'ET' - Mensage de erro inválida")]
        [InlineData("FormataLeituraProgramada", "193232111226012500001", "Número do Tanque.: 001")]
        public void Replies_WithoutSeparatorAtTheEndOrOfOneOrTwoCharacters_StillShowInTheLog(string pParser, string pResposta, string pMostra)
        {
            using (Formulario formulario = new Formulario())
            {
                MethodInfo parser = typeof(TstGarvizaDLL_Single).GetMethod(pParser, BindingFlags.NonPublic | BindingFlags.Instance);
                Assert.Contains(pMostra, (string)parser.Invoke(formulario.Form, new object[] { pResposta }));
            }
        }
    }
}
