/*
 * Holds one WMS carga task with box, carrier, driver, vehicle, palletizing flag and notes.
 * ToString builds a multi-line label for it.
 */
using System;
using ColetorAndroid.Util;

namespace ColetorAndroid.ColetorWMS.Classes
{
    public class WmsCarga
    {
        public int CdPessoaFilial { get; set; }
        public int CdColetorTarefa { get; set; }
        public int CdPrioridade { get; set; }
        public long CdWmsCarga { get; set; }

        public int CdColetorTarefaTipo { get; set; }
        public string NmColetorTarefaTipo { get; set; }
        public int CdBox { get; set; }
        public string NmBoxTipo { get; set; }

        public string Transportadora { get; set; }

        public bool InPaletizado { get; set; }
        public DateTime DtLiberadoRecebimento { get; set; }

        public string Motorista { get; set; }

        public string CelularMotorista { get; set; }
        public string PlacaVeiculo { get; set; }

        public string txNotas { get; set; }

        public override string ToString()
        {
            // The "/" in dd/MM/yy is the culture's date separator, so the date text depends on the
            // device culture.
            string retorno = string.Format("Carga: {0} - {1:dd/MM/yy}", CdWmsCarga, DtLiberadoRecebimento);

            // The carrier, plate, driver and phone lines are appended only when the Rotinas.NZ
            // result for the field converts to a non-empty string.
            if (Rotinas.NZ(Transportadora, "").ToString() != "")
                retorno += "\nTrans.: " + Transportadora;

            if (Rotinas.NZ(PlacaVeiculo, "").ToString() != "")
                retorno += "\nVeículo.: " + PlacaVeiculo;
            
            if (Rotinas.NZ(Motorista, "").ToString() != "")
                retorno += "\nMot.: " + Motorista;
            
            if (Rotinas.NZ(CelularMotorista, "").ToString() != "")
                retorno += "\nCel.: " + CelularMotorista;

            // This line is always added: "Paletizada" when InPaletizado is true and "Estivada"
            // otherwise.
            retorno += "\n" + (InPaletizado ? "Paletizada" : "Estivada");
            
            if (!string.IsNullOrEmpty(txNotas))
                retorno += "\nNota(s): " + txNotas;

            // The box line goes first, so the label reads "Box: <CdBox> - <NmBoxTipo>", then
            // "Carga: <CdWmsCarga> - <date>", then the optional lines in order.
            return string.Format("Box: {0} - {1}\n{2}", CdBox, NmBoxTipo, retorno);
        }
    }
}
