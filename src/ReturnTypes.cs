/*
 * Contracts between the host and its game sessions: dialog display, mutable game state,
 * per-session game variables, funding and usability checks, plus player and price-scaling records
 * that compare by equality.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using JetBrains.Annotations;
using Newtonsoft.Json;
using PriroTia.Common.Interfaces;

namespace PriroTia.Common
{
    public interface IDialogProvider
    {
        Task<DialogResponse> ShowDialog(DialogRequest request);
        void ShowErrorBox(string title, string content);
    }

    public interface IGameStateProvider
    {
        public GameState GameState { get; set; }
    }

    public interface IGameSession
    {
        /// <summary>
        /// Returns raw bytes stored for a player under key.
        /// </summary>
        byte[] GetGameVar(IPlayer player, string key);
        /// <summary>
        /// Yields the transactions funding item for player.
        /// </summary>
        IEnumerable<Transaction> GetFunding(IItem item, IPlayer player);
        (bool, string) CanUse(IItem item, IPlayer player, Viewer viewer, bool ignoreGlobal = false);
        
        /// <summary>
        /// The viewer bound to this session, paired with the game it runs.
        /// </summary>
        Viewer SessionViewer { get; }
        IGame Game { get; }
    }
    
    /// <summary>
    /// Implementers supply equality so players can be compared and deduplicated.
    /// </summary>
    public interface IPlayer : IEquatable<IPlayer>
    {
        uint ID { get; }
        Guid PlayerToken { get; }
        string? Name { get; }
        string? TwitchID { get; }
        bool Enabled { get; }
    }
    
    public interface IPriceScaling : IEquatable<IPriceScaling>
    {
        /// <summary>
        /// Current scale and next decay are floats, with the last and next update times as offsets.
        /// </summary>
        float CurrentScale { get; }
        float NextDecay { get; }
        DateTimeOffset LastUpdate { get; }
        DateTimeOffset NextUpdate { get; }
    }
}
