using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

using Garviza.Communication.Test;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Garviza.Communication.Tests
{
    // Os stand-ins do equipamento (stubs/garviza-device.sh) nos arquivos de tanques dos testes,
    // e um par de pty sem equipamento para as regras de ComIO
    public class Equipamentos : IDisposable
    {
        /// <summary>
        /// Found by walking up from the test binaries' folder, so the stub script and tank file
        /// paths below resolve from the repository root.
        /// </summary>
        public static readonly string Raiz = AchaRaiz(AppDomain.CurrentDomain.BaseDirectory);

        /// <summary>
        /// The process id keeps the folders of concurrent test runs apart. The port paths below are
        /// only link names, which the processes started in the constructor create.
        /// </summary>
        public static readonly string Dir = Path.Combine(Path.GetTempPath(), "garviza-testes-" + Process.GetCurrentProcess().Id);
        public static readonly string PortaA = Path.Combine(Dir, "a");
        public static readonly string PortaB = Path.Combine(Dir, "b");
        public static readonly string PortaEndereco02 = Path.Combine(Dir, "c");
        public static readonly string PortaX = Path.Combine(Dir, "x");
        public static readonly string PortaY = Path.Combine(Dir, "y");

        private Process[] processos;

        public Equipamentos()
        {
            Directory.CreateDirectory(Dir);
            string tanquesA = Path.Combine(Raiz, "tests", "GarvizaTests", "tanques-a.txt");
            string tanques02 = Path.Combine(Dir, "tanques-02.txt");
            // The third device reuses device A's tank file with only the address line changed, so
            // it answers like device A except when it is selected.
            File.WriteAllText(tanques02, File.ReadAllText(tanquesA).Replace("endereco 01", "endereco 02"));

            // Each Inicia blocks until its device prints its ready line. socat prints none, so its
            // readiness is checked afterwards by polling for its second link.
            this.processos = new[] {
                Inicia("bash", $"stubs/garviza-device.sh {tanquesA} {PortaA}"),
                Inicia("bash", $"stubs/garviza-device.sh tests/GarvizaTests/tanques-b.txt {PortaB}"),
                Inicia("bash", $"stubs/garviza-device.sh {tanques02} {PortaEndereco02}"),
                Inicia("socat", $"pty,raw,echo=0,link={PortaX} pty,raw,echo=0,link={PortaY}")
            };
            while (!File.Exists(PortaY)) Thread.Sleep(100);
        }

        private static string AchaRaiz(string pDir)
        {
            // Without TrimEnd, a folder path ending in '/' would make GetDirectoryName give the
            // same folder back, and the recursion would never move up.
            return File.Exists(Path.Combine(pDir, "Garviza.slnx")) ? pDir : AchaRaiz(Path.GetDirectoryName(pDir.TrimEnd('/')));
        }

        // Inicia o processo e espera o equipamento dizer que está pronto
        private static Process Inicia(string pComando, string pArgs)
        {
            ProcessStartInfo info = new ProcessStartInfo(pComando, pArgs);
            info.WorkingDirectory = Raiz;
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            // Created already signalled for socat, which prints no ready line, so the wait below
            // returns at once for it.
            ManualResetEvent pronto = new ManualResetEvent(pComando == "socat");
            Process processo = Process.Start(info);
            // Equipamento.Run prints a line beginning "Equipamento:" once its port is open. The
            // handler is attached before BeginOutputReadLine, so that line cannot be missed.
            processo.OutputDataReceived += (s, e) => { if (e.Data != null && e.Data.StartsWith("Equipamento:")) pronto.Set(); };
            processo.BeginOutputReadLine();
            // Waits up to 120000 ms, two minutes. A false result fails the fixture, and with it
            // every test in the collection.
            Assert.True(pronto.WaitOne(120000), "stand-in não iniciou: " + pArgs);
            return processo;
        }

        public void Dispose()
        {
            // SIGTERM: garviza-device.sh encerra o socat e o equipamento
            foreach (Process processo in this.processos)
            {
                // kill with no signal option sends SIGTERM. Waiting for it keeps the folder delete
                // after the signal has been sent.
                Process.Start("kill", processo.Id.ToString()).WaitForExit();
            }
            Directory.Delete(Dir, true);
        }
    }

    /// <summary>
    /// Every class marked [Collection("Garviza")] receives this one Equipamentos instance, built
    /// before its first test and disposed after its last.
    /// </summary>
    [CollectionDefinition("Garviza")]
    public class ColecaoGarviza : ICollectionFixture<Equipamentos> { }

    // O formulário TstGarvizaDLL_Single mostrado e usado pelos seus botões, como um usuário o usaria
    public class Formulario : IDisposable
    {
        /// <summary>
        /// Created and shown per Formulario, so each instance is a separate window with its own
        /// port and connection state.
        /// </summary>
        public readonly TstGarvizaDLL_Single Form = new TstGarvizaDLL_Single();

        public Formulario()
        {
            this.Form.Show();
        }

        public T Campo<T>(string pNome)
        {
            // GetField returns null for a name that is not a private instance field, so a misspelt
            // control name surfaces here as a NullReferenceException.
            return (T)typeof(TstGarvizaDLL_Single).GetField(pNome, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(this.Form);
        }

        public string Log
        {
            get { return this.Campo<TextBox>("txMessage").Text; }
        }

        public void Clica(string pBotao)
        {
            this.Campo<Button>(pBotao).PerformClick();
        }

        public void Abre(string pPorta, string pTipo)
        {
            this.Campo<ComboBox>("cbCom").Text = pPorta;
            this.Campo<ComboBox>("cbType").Text = pTipo;
            this.Clica("btCreate");
        }

        public void Conecta(string pPorta, string pTipo)
        {
            this.Abre(pPorta, pTipo);
            this.Clica("btConnect");
        }

        // Envia a mensagem escolhida na lista e devolve o que ela acrescentou ao log
        public string Envia(string pMensagem)
        {
            // Works because sending only appends to txMessage, so the text past the old length is
            // exactly what this message added.
            int antes = this.Log.Length;
            this.Campo<ComboBox>("cbMessage").SelectedItem = pMensagem;
            this.Clica("btSend");
            return this.Log.Substring(antes);
        }

        public void Dispose()
        {
            // Disconnects before closing the port. It reads the button captions to tell which
            // state the form is in, so disposing works after any test step.
            if (this.Campo<Button>("btConnect").Text == "Disconnect") this.Clica("btConnect");
            if (this.Campo<Button>("btCreate").Text == "Close") this.Clica("btCreate");
            this.Form.Dispose();
        }
    }
}
