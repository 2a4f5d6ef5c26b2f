/*
 * Builds and caches the protobuf file descriptor for the Team messages. The static constructor
 * decodes an embedded serialized descriptor, links it to the Common descriptor it imports, and
 * attaches the CLR types, parsers, enums and property names, so reflection over Team messages can
 * resolve fields and nested types. The Descriptor property only hands out that cached result.
 */
using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace NetMessage {
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

/// <summary>Holder for reflection information generated from Team.proto</summary>
public static class TeamReflection {

  #region Descriptor
  /// <summary>File descriptor for Team.proto</summary>
  public static pbr::FileDescriptor Descriptor {
    // The CLR runs the static constructor before this getter first executes, so the field is
    // already set; if construction threw, every access raises TypeInitializationException instead
    // of returning null.
    get { return descriptor; }
  }
  /// <summary>
  /// Assigned once, in the static constructor, and never changed afterwards.
  /// </summary>
  private static pbr::FileDescriptor descriptor;

  /// <summary>
  /// Runs once per application domain; reading CommonReflection.Descriptor below first triggers
  /// that class's own initialization, so the dependency exists before this descriptor is built.
  /// </summary>
  static TeamReflection() {
    // The Base64 chunks are joined and decoded into the serialized descriptor bytes; malformed
    // text would throw FormatException here and fail type initialization.
    byte[] descriptorData = global::System.Convert.FromBase64String(
        string.Concat(
          "CgpUZWFtLnByb3RvEgpOZXRNZXNzYWdlGgxDb21tb24ucHJvdG8irwUKBFRl",
          "YW0acwoKTWVtYmVyRGF0YRIuCgl1c2VyX2RhdGEYASABKAsyGy5OZXRNZXNz",
          "YWdlLkNvbW1vbi5Vc2VyRGF0YRIPCgd0ZWFtX2lkGAIgASgFEhEKCW1lbWJl",
          "cl9pZBgDIAEoBRIRCglpc19sZWFkZXIYBCABKAgakwEKEFRlYW1TdGF0ZVJl",
          "cXVlc3QSLgoJdXNlcl9kYXRhGAEgASgLMhsuTmV0TWVzc2FnZS5Db21tb24u",
          "VXNlckRhdGESLgoKc3RhdGVfdHlwZRgCIAEoDjIaLk5ldE1lc3NhZ2UuVGVh",
          "bS5TdGF0ZVR5cGUSDwoHdGVhbV9pZBgDIAEoBRIOCgZhcHBfaWQYBCABKAUa",
          "JAoRTWVtYmVyTGlzdFJlcXVlc3QSDwoHdGVhbV9pZBgBIAEoBRo+ChBTdGFy",
          "dEdhbWVSZXF1ZXN0EhAKCGxldmVsX2lkGAEgASgJEhgKEGdhbWVfcm91bmRf",
          "dG90YWwYAiABKAUadQoRVGVhbVN0YXRlUmVzcG9uc2USLgoKc3RhdGVfdHlw",
          "ZRgBIAEoDjIaLk5ldE1lc3NhZ2UuVGVhbS5TdGF0ZVR5cGUSMAoLcmVzdWx0",
          "X3R5cGUYAiABKA4yGy5OZXRNZXNzYWdlLlRlYW0uUmVzdWx0VHlwZRpGChJN",
          "ZW1iZXJMaXN0UmVzcG9uc2USMAoLbWVtYmVyX2xpc3QYASADKAsyGy5OZXRN",
          "ZXNzYWdlLlRlYW0uTWVtYmVyRGF0YRolChFTdGFydEdhbWVSZXNwb25zZRIQ",
          "CghsZXZlbF9pZBgBIAEoCSIrCglTdGF0ZVR5cGUSCAoEam9pbhAAEgoKBnNl",
          "bGVjdBABEggKBHF1aXQQAiIjCgpSZXN1bHRUeXBlEgsKB3N1Y2Nlc3MQABII",
          "CgRmYWlsEAFiBnByb3RvMw=="));
    // The tree mirrors the message nesting: Team has no properties of its own, two nested enums
    // and seven nested messages, and each property-name array must match the C# property names on
    // those classes in field order for reflection to bind them.
    descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
        new pbr::FileDescriptor[] { global::NetMessage.CommonReflection.Descriptor, },
        new pbr::GeneratedClrTypeInfo(null, new pbr::GeneratedClrTypeInfo[] {
          new pbr::GeneratedClrTypeInfo(typeof(global::NetMessage.Team), global::NetMessage.Team.Parser, null, null, new[]{ typeof(global::NetMessage.Team.Types.StateType), typeof(global::NetMessage.Team.Types.ResultType) }, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::NetMessage.Team.Types.MemberData), global::NetMessage.Team.Types.MemberData.Parser, new[]{ "UserData", "TeamId", "MemberId", "IsLeader" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::NetMessage.Team.Types.TeamStateRequest), global::NetMessage.Team.Types.TeamStateRequest.Parser, new[]{ "UserData", "StateType", "TeamId", "AppId" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::NetMessage.Team.Types.MemberListRequest), global::NetMessage.Team.Types.MemberListRequest.Parser, new[]{ "TeamId" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::NetMessage.Team.Types.StartGameRequest), global::NetMessage.Team.Types.StartGameRequest.Parser, new[]{ "LevelId", "GameRoundTotal" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::NetMessage.Team.Types.TeamStateResponse), global::NetMessage.Team.Types.TeamStateResponse.Parser, new[]{ "StateType", "ResultType" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::NetMessage.Team.Types.MemberListResponse), global::NetMessage.Team.Types.MemberListResponse.Parser, new[]{ "MemberList" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::NetMessage.Team.Types.StartGameResponse), global::NetMessage.Team.Types.StartGameResponse.Parser, new[]{ "LevelId" }, null, null, null)
          })
        }));
  }
  #endregion

}
#endregion Designer generated code
}
