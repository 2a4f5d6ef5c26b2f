/// <summary>
/// EventManager names under which MessageManager raises the server's responses on the client.
/// </summary>
public static class NetEvents
{
    /// <summary>
    /// Only client-side names are kept here, grouped by the kind of message they carry.
    /// </summary>
    public static class Client
    {
        public static class PlayerEvent
        {
            /// <summary>
            /// ChatResponse is raised under this name, not under a Response-style name like the
            /// others.
            /// </summary>
            public const string Chat = "Net.Player.Chat";
        }

        public static class TeamEvent
        {
            /// <summary>
            /// Values follow Net.&lt;group&gt;.&lt;message&gt;; a listener must subscribe with the
            /// same constant that MessageManager raises.
            /// </summary>
            public const string TeamStateResponse = "Net.Team.TeamStateResponse";
            public const string MemberListResponse = "Net.Team.MemberListResponse";
            public const string StartGameResponse = "Net.Team.StartGameResponse";
        }

        /// <summary>
        /// These are the four names PVPManager listens on from Init until Dispose.
        /// </summary>
        public static class PVPEvent
        {
            public const string GameStateResponse = "Net.PVP.GameStateResponse";
            public const string PlayerStateResponse = "Net.PVP.PlayerStateResponse";
            public const string PlayerSyncResponse = "Net.PVP.PlayerSyncResponse";
            public const string UnitSyncResponse = "Net.PVP.UnitSyncResponse";
        }
    }
}
