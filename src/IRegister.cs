/*
 * Contract for a transaction register that records transactions, checks and takes viewer claims
 * through a per-viewer claim cache, inserts barriers, and moves amounts between viewers.
 */
using System.Collections.Generic;
using System.Collections.Concurrent;

namespace PriroTia.Common
{
    public interface IRegister
    {
        IEnumerable<Transaction> Transactions { get; }

        void Add(Transaction transaction);

        bool CanClaim(Viewer viewer);

        bool TryClaim(Viewer viewer);

        void InsertBarrier();

        /// <summary>
        /// Returns a sequence of transactions for one transfer of amount from one viewer to
        /// another.
        /// </summary>
        IEnumerable<Transaction> QuickTransfer(Viewer to, Viewer from, long amount, Channel channel, string comment, string remoteHost);
        void ClearClaimCache(Viewer viewer);
        void SetClaimCache(Viewer viewer, bool value);
    }
}
