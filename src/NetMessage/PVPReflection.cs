/*
 * Builds the protobuf file descriptor for the PVP message set once, when the type is initialized,
 * and exposes it through a read-only property. The static constructor decodes an embedded base64
 * serialized descriptor. It passes that to FileDescriptor.FromGeneratedCode together with the
 * Common descriptor it depends on and a tree of CLR type info. That tree maps the PVP message, its
 * nested GameStateType enum and its nine nested message types to their parsers and property names.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace NetMessage {

  /// <summary>Holder for reflection information generated from PVP.proto</summary>
  public static class PVPReflection {

    #region Descriptor
    /// <summary>File descriptor for PVP.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      // Type initialization completes before this getter runs, so it returns the one descriptor
      // built in the static constructor rather than building a new one per call.
      get { return descriptor; }
    }
    /// <summary>
    /// Only the static constructor assigns this field.
    /// </summary>
    static pbr::FileDescriptor descriptor;

    /// <summary>
    /// The runtime runs this once, before the first use of any static member, and makes other
    /// threads wait for it, so concurrent first callers do not build the descriptor twice.
    /// </summary>
    static PVPReflection() {
      // The concatenated text must stay valid base64 and an intact serialized descriptor:
      // FromBase64String throws on bad input, and any exception here surfaces as a
      // TypeInitializationException that leaves the whole class unusable.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "CglQVlAucHJvdG8SCk5ldE1lc3NhZ2UaDENvbW1vbi5wcm90byKkBwoDUFZQ",
            "GvoBCgpQbGF5ZXJEYXRhEi4KCXVzZXJfZGF0YRgBIAEoCzIbLk5ldE1lc3Nh",
            "Z2UuQ29tbW9uLlVzZXJEYXRhEg8KB3RlYW1faWQYAiABKAUSEQoJbWVtYmVy",
            "X2lkGAMgASgFEhMKC3RlbXBsYXRlX2lkGAQgASgFEg4KBmd1bl9pZBgFIAEo",
            "BRIvCgl0cmFuc2Zvcm0YBiABKAsyHC5OZXRNZXNzYWdlLkNvbW1vbi5UcmFu",
            "c2Zvcm0SCgoCaHAYByABKAUSEgoKa2lsbF9jb3VudBgIIAEoBRITCgtkZWF0",
            "aF9jb3VudBgJIAEoBRINCgVzY29yZRgKIAEoBRpFChBHYW1lU3RhdGVSZXF1",
            "ZXN0EjEKCmdhbWVfc3RhdGUYASABKA4yHS5OZXRNZXNzYWdlLlBWUC5HYW1l",
            "U3RhdGVUeXBlGkUKElBsYXllclN0YXRlUmVxdWVzdBIvCgtwbGF5ZXJfZGF0",
            "YRgBIAEoCzIaLk5ldE1lc3NhZ2UuUFZQLlBsYXllckRhdGEaLwoRUGxheWVy",
            "U3luY1JlcXVlc3QSCwoDa2V5GAEgASgJEg0KBXZhbHVlGAIgASgJGi0KD1Vu",
            "aXRTeW5jUmVxdWVzdBILCgNrZXkYASABKAkSDQoFdmFsdWUYAiABKAka1wEK",
            "EUdhbWVTdGF0ZVJlc3BvbnNlEjEKCmdhbWVfc3RhdGUYASABKA4yHS5OZXRN",
            "ZXNzYWdlLlBWUC5HYW1lU3RhdGVUeXBlEhgKEGdhbWVfcm91bmRfdG90YWwY",
            "AiABKAUSGgoSZ2FtZV9yb3VuZF9jdXJyZW50GAMgASgFEhMKC3RlYW0xX2Nv",
            "dW50GAUgASgFEhMKC3RlYW0yX2NvdW50GAYgASgFEi8KC3BsYXllcl9saXN0",
            "GAcgAygLMhouTmV0TWVzc2FnZS5QVlAuUGxheWVyRGF0YRpGChNQbGF5ZXJT",
            "dGF0ZVJlc3BvbnNlEi8KC3BsYXllcl9kYXRhGAEgASgLMhouTmV0TWVzc2Fn",
            "ZS5QVlAuUGxheWVyRGF0YRowChJQbGF5ZXJTeW5jUmVzcG9uc2USCwoDa2V5",
            "GAEgASgJEg0KBXZhbHVlGAIgASgJGi4KEFVuaXRTeW5jUmVzcG9uc2USCwoD",
            "a2V5GAEgASgJEg0KBXZhbHVlGAIgASgJIi4KDUdhbWVTdGF0ZVR5cGUSCQoF",
            "cmVhZHkQABIJCgVzdGFydBABEgcKA2VuZBACYgZwcm90bzM="));
      // Reading CommonReflection.Descriptor first triggers that class's own initialization, so the
      // Common types this file references can be resolved. Each GeneratedClrTypeInfo takes, in
      // order, the type, its parser, property names, oneof names, nested enums and nested types.
      // The property arrays follow field order, so PlayerData lists ten names, one per field. The
      // entries match the serialized messages by position, so reordering them pairs parsers with
      // the wrong messages.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::NetMessage.CommonReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::NetMessage.PVP), global::NetMessage.PVP.Parser, null, null, new[]{ typeof(global::NetMessage.PVP.Types.GameStateType) }, new pbr::GeneratedClrTypeInfo[] {
              new pbr::GeneratedClrTypeInfo(typeof(global::NetMessage.PVP.Types.PlayerData), global::NetMessage.PVP.Types.PlayerData.Parser, new[]{ "UserData", "TeamId", "MemberId", "TemplateId", "GunId", "Transform", "Hp", "KillCount", "DeathCount", "Score" }, null, null, null),
              new pbr::GeneratedClrTypeInfo(typeof(global::NetMessage.PVP.Types.GameStateRequest), global::NetMessage.PVP.Types.GameStateRequest.Parser, new[]{ "GameState" }, null, null, null),
              new pbr::GeneratedClrTypeInfo(typeof(global::NetMessage.PVP.Types.PlayerStateRequest), global::NetMessage.PVP.Types.PlayerStateRequest.Parser, new[]{ "PlayerData" }, null, null, null),
              new pbr::GeneratedClrTypeInfo(typeof(global::NetMessage.PVP.Types.PlayerSyncRequest), global::NetMessage.PVP.Types.PlayerSyncRequest.Parser, new[]{ "Key", "Value" }, null, null, null),
              new pbr::GeneratedClrTypeInfo(typeof(global::NetMessage.PVP.Types.UnitSyncRequest), global::NetMessage.PVP.Types.UnitSyncRequest.Parser, new[]{ "Key", "Value" }, null, null, null),
              new pbr::GeneratedClrTypeInfo(typeof(global::NetMessage.PVP.Types.GameStateResponse), global::NetMessage.PVP.Types.GameStateResponse.Parser, new[]{ "GameState", "GameRoundTotal", "GameRoundCurrent", "Team1Count", "Team2Count", "PlayerList" }, null, null, null),
              new pbr::GeneratedClrTypeInfo(typeof(global::NetMessage.PVP.Types.PlayerStateResponse), global::NetMessage.PVP.Types.PlayerStateResponse.Parser, new[]{ "PlayerData" }, null, null, null),
              new pbr::GeneratedClrTypeInfo(typeof(global::NetMessage.PVP.Types.PlayerSyncResponse), global::NetMessage.PVP.Types.PlayerSyncResponse.Parser, new[]{ "Key", "Value" }, null, null, null),
              new pbr::GeneratedClrTypeInfo(typeof(global::NetMessage.PVP.Types.UnitSyncResponse), global::NetMessage.PVP.Types.UnitSyncResponse.Parser, new[]{ "Key", "Value" }, null, null, null)
            })
          }));
    }
    #endregion

  }
}

#endregion Designer generated code
