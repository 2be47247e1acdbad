// Stand-in (substituto) do equipamento Garviza de medição de tanques, famílias MT (A) e MV (B).
// Não é o equipamento: responde pelo canal serial, com o protocolo de Comm, ComIO e Message,
// a partir do seu próprio estado, lido de um arquivo de tanques (ver stubs/tanques.txt).
// Uso: mono GarvizaDevice.exe ARQUIVO_TANQUES PORTA (ver stubs/garviza-device.sh)
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

using Garviza.Communication.Components;

namespace Garviza.Communication.Stubs
{
    public class Tanque
    {
        public int Numero;
        public bool Habilitado;
        public string Produto;
        public int Densidade;
        public int Capacidade;
        public int Volume;
        public string Unidade;
        public int Coeficiente;
        public int Volume20;
        public int Altura;
    }

    public class Medicao
    {
        public Tanque Tanque;
        public DateTime Hora;
    }

    public class Equipamento
    {
        private string K_Name = "Equipamento";

        private string family = "A";
        private int address = 1;
        private int version = 1;
        private int ofe = 0;
        private string medidor = "0";
        private string sensores = "";
        private List<Tanque> tanques = new List<Tanque>();
        private List<Medicao> medicoes = new List<Medicao>();
        private TimeSpan relogio = TimeSpan.Zero;
        private bool selecionado = false;

        private ComIO comIO = null;

        public static void Main(string[] pArgs)
        {
            new Equipamento(pArgs[0]).Run(pArgs[1]);
        }

        public Equipamento(string pArquivo)
        {
            foreach (string linha in File.ReadAllLines(pArquivo))
            {
                string[] campo = linha.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (campo.Length == 0 || campo[0].StartsWith("#")) continue;

                switch (campo[0])
                {
                    case "familia": this.family = campo[1]; break;
                    case "endereco": this.address = int.Parse(campo[1]); break;
                    case "versao": this.version = int.Parse(campo[1]); break;
                    case "ofe": this.ofe = int.Parse(campo[1]); break;
                    case "medidor": this.medidor = campo[1]; break;
                    case "rbar1":
                    case "rbar2": this.sensores += campo[1] + campo[2]; break;
                    case "tanque":
                        Tanque tanque = new Tanque();
                        tanque.Numero = int.Parse(campo[1]);
                        tanque.Habilitado = (campo[2] == "S");
                        tanque.Produto = campo[3];
                        tanque.Densidade = int.Parse(campo[4]);
                        tanque.Capacidade = int.Parse(campo[5]);
                        tanque.Volume = int.Parse(campo[6]);
                        tanque.Unidade = campo[7];
                        if (campo.Length > 10)
                        {
                            tanque.Coeficiente = int.Parse(campo[8]);
                            tanque.Volume20 = int.Parse(campo[9]);
                            tanque.Altura = int.Parse(campo[10]);
                        }
                        this.tanques.Add(tanque);
                        break;
                }
            }
        }

        // Relógio do equipamento: o da máquina, deslocado pelo último AR
        private DateTime Relogio
        {
            get { return DateTime.Now + this.relogio; }
        }

        public void Run(string pPort)
        {
            this.comIO = new ComIO(pPort);
            this.comIO.Open();
            Console.WriteLine($"{this.K_Name}: familia {this.family}, endereço {this.address:00}, {this.tanques.Count} tanques em '{pPort}'");

            while (true)
            {
                Message recebida;
                try
                {
                    recebida = new Message(this.comIO.Receive(0));
                } catch (Exception)
                {
                    // LRC errado: ComIO.Receive já respondeu <nck>
                    continue;
                }

                List<string> registros = this.Responde(recebida.Code, recebida.Body);

                // Equipamento não selecionado ou comando desconhecido: fica calado
                if (registros == null) continue;

                this.comIO.Write(new byte[] { Message.K_ACK }, 0, 1);

                // Um registro por mensagem: <soh> se outro segue, <cr> no último
                for (int i = 0; i < registros.Count; i++)
                {
                    char fim = (char)(i < registros.Count - 1 ? Message.K_SOH : Message.K_CR);
                    byte[] buf = new Message(recebida.Code, registros[i] + fim).Buf;
                    this.comIO.Write(buf, 0, buf.Length);
                }
            }
        }

        private List<string> Responde(string pCode, string pBody)
        {
            // ID + endereço seleciona o equipamento; ID sozinho pergunta ao selecionado
            if (pCode == "ID" && pBody.Length > 0)
            {
                this.selecionado = (int.Parse(pBody) == this.address);
            }
            if (!this.selecionado) return null;

            Tanque tanque = (pCode == "MT" || pCode == "LM") ? this.tanques.Find(t => t.Numero == int.Parse(pBody)) : null;
            string erro = (tanque == null ? "ETI" : !tanque.Habilitado ? "ENH" : null);
            List<string> registros = new List<string>();

            switch (pCode)
            {
                case "ID":
                    registros.Add(this.family + this.address.ToString("00") + this.version.ToString("00"));
                    break;
                case "CF":
                    registros.Add(this.tanques.Count.ToString("00") + this.ofe.ToString("000000") + this.medidor);
                    break;
                case "MT":
                    registros.Add(erro ?? this.Mede(tanque));
                    break;
                case "MA":
                    foreach (Tanque t in this.tanques)
                    {
                        if (t.Habilitado) registros.Add(this.Mede(t));
                    }
                    break;
                case "LM":
                    Medicao ultima = this.medicoes.FindLast(m => m.Tanque == tanque);
                    registros.Add(erro ?? (ultima == null ? "ESL" : this.Registro(ultima)));
                    break;
                case "AR":
                    // 000000 + dia da semana + HHmmss + ddMMyy
                    DateTime ajuste = DateTime.ParseExact(pBody.Substring(13, 6) + pBody.Substring(7, 6), "ddMMyyHHmmss", CultureInfo.InvariantCulture);
                    this.relogio = ajuste - DateTime.Now;
                    registros.Add(this.LeRelogio());
                    break;
                case "LR":
                    registros.Add(this.LeRelogio());
                    break;
                case "MP":
                    foreach (Medicao m in this.medicoes.FindAll(m => m.Hora.ToString("ddMMyy") == pBody))
                    {
                        registros.Add(m.Hora.ToString("HHmmss") + m.Hora.ToString("ddMMyy") + m.Tanque.Volume.ToString("000000") + m.Tanque.Numero.ToString("000"));
                    }
                    if (registros.Count == 0) registros.Add("ESL");
                    break;
                case "LS":
                    registros.Add(this.sensores);
                    break;
                default:
                    return null;
            }

            Console.WriteLine($"{this.K_Name}.{pCode}{pBody}: {string.Join(" | ", registros)}");
            return registros;
        }

        private string LeRelogio()
        {
            DateTime agora = this.Relogio;
            return agora.ToString("HHmmss") + agora.ToString("ddMMyy") + ((int)agora.DayOfWeek).ToString();
        }

        // Mede o tanque agora: a medição leva a hora do relógio e fica guardada para LM e MP
        private string Mede(Tanque pTanque)
        {
            Medicao medicao = new Medicao();
            medicao.Tanque = pTanque;
            medicao.Hora = this.Relogio;
            this.medicoes.Add(medicao);
            return this.Registro(medicao);
        }

        private string Registro(Medicao pMedicao)
        {
            Tanque t = pMedicao.Tanque;
            string volumes = t.Capacidade.ToString("000000") + t.Volume.ToString("000000") + (t.Capacidade - t.Volume).ToString("000000");
            string hora = pMedicao.Hora.ToString("HHmmss") + pMedicao.Hora.ToString("ddMMyy");

            if (this.family == "A")
            {
                return t.Numero.ToString("000") + t.Densidade.ToString("0000") + Campo(t.Produto, 2) + volumes + hora + t.Unidade;
            }
            return t.Numero.ToString("000") + Campo(t.Produto, 11) + t.Coeficiente.ToString("000000") + t.Densidade.ToString("0000")
                + volumes + t.Volume20.ToString("000000") + t.Altura.ToString("000000") + hora + t.Unidade;
        }

        private static string Campo(string pValor, int pTamanho)
        {
            return pValor.PadRight(pTamanho).Substring(0, pTamanho);
        }
    }
}
