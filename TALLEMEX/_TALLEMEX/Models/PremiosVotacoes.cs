/*
 * The awards open to vote, by the reply's key.
 */
using System.Collections.Generic;
using _TALLEMEX.Service;

namespace _TALLEMEX.Models
{
    public class PremiosVotacoes : ModelBackup
    {
        public Dictionary<string, Votacoes> VotacoesLista { get; set; }
    }
}
