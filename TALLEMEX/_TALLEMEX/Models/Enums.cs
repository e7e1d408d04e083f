/*
 * Guest roles, event kinds and loose-activity kinds, compared with the server's codes.
 */
namespace _TALLEMEX.Models
{
    public static class Enums
    {
        public enum TipoConvidadoEnum { Presidente, Palestrante, Comite, ComiteOrganizadora, Diretoria, ConselhoFiscal }

        public enum TipoEvento { Quiosque_Qrcode, Sala_Reunioes_Qrcode, Plenaria_Qrcode }

        public enum TipoObjetoAtividadeAvulso { Disparo_Privado, Sala_de_Transmissao, Sala_Principal, Reserva, Disparo, Agendamento }
    }
}
