/*
 * Builds the protobuf file descriptor for the Common message and exposes it through Descriptor.
 * Its nested types cover an app check request and response, user data, two- and three-component
 * vectors, a quaternion and a transform, plus a ResultType enum. The static constructor decodes an
 * embedded base64 serialized descriptor and binds it to the generated CLR types and their parsers.
 * Other descriptors, such as Chat's, read Descriptor as a dependency, so this class is initialized
 * before them.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace NetMessage {

  /// <summary>Holder for reflection information generated from Common.proto</summary>
  public static class CommonReflection {

    #region Descriptor
    /// <summary>File descriptor for Common.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      get { return descriptor; }
    }
    private static pbr::FileDescriptor descriptor;

    static CommonReflection() {
      // The string pieces are concatenated into one base64 text, so how they are split does not
      // matter. Any edit to a piece must keep the decoded bytes a valid serialized descriptor, or
      // building the descriptor fails.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "CgxDb21tb24ucHJvdG8SCk5ldE1lc3NhZ2Ui7QMKBkNvbW1vbhojCg9BcHBD",
            "aGVja1JlcXVlc3QSEAoIYXBwX2luZm8YASABKAkaRgoQQXBwQ2hlY2tSZXNw",
            "b25zZRIyCgtyZXN1bHRfdHlwZRgBIAEoDjIdLk5ldE1lc3NhZ2UuQ29tbW9u",
            "LlJlc3VsdFR5cGUaOAoIVXNlckRhdGESCgoCaXAYASABKAkSDAoEbmFtZRgC",
            "IAEoCRISCgpzZXNzaW9uX2lkGAMgASgJGh8KB1ZlY3RvcjISCQoBeBgBIAEo",
            "AhIJCgF5GAIgASgCGioKB1ZlY3RvcjMSCQoBeBgBIAEoAhIJCgF5GAIgASgC",
            "EgkKAXoYAyABKAIaOAoKUXVhdGVybmlvbhIJCgF4GAEgASgCEgkKAXkYAiAB",
            "KAISCQoBehgDIAEoAhIJCgF3GAQgASgCGpUBCglUcmFuc2Zvcm0SLAoIcG9z",
            "aXRpb24YASABKAsyGi5OZXRNZXNzYWdlLkNvbW1vbi5WZWN0b3IzEi8KCHJv",
            "dGF0aW9uGAIgASgLMh0uTmV0TWVzc2FnZS5Db21tb24uUXVhdGVybmlvbhIp",
            "CgVzY2FsZRgDIAEoCzIaLk5ldE1lc3NhZ2UuQ29tbW9uLlZlY3RvcjMiHQoK",
            "UmVzdWx0VHlwZRIHCgN5ZXMQABIGCgJubxABYgZwcm90bzM="));
      // The empty array means this descriptor imports no other file. Only the entry for Common
      // itself gets a non-null enum list, holding ResultType, so that enum is nested in Common.
      // Each of the seven nested entries pairs a generated class with its parser and the property
      // names bound to its fields, for example Transform with Position, Rotation and Scale.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { },
          new pbr::GeneratedClrTypeInfo(null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::NetMessage.Common), global::NetMessage.Common.Parser, null, null, new[]{ typeof(global::NetMessage.Common.Types.ResultType) }, new pbr::GeneratedClrTypeInfo[] { new pbr::GeneratedClrTypeInfo(typeof(global::NetMessage.Common.Types.AppCheckRequest), global::NetMessage.Common.Types.AppCheckRequest.Parser, new[]{ "AppInfo" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::NetMessage.Common.Types.AppCheckResponse), global::NetMessage.Common.Types.AppCheckResponse.Parser, new[]{ "ResultType" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::NetMessage.Common.Types.UserData), global::NetMessage.Common.Types.UserData.Parser, new[]{ "Ip", "Name", "SessionId" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::NetMessage.Common.Types.Vector2), global::NetMessage.Common.Types.Vector2.Parser, new[]{ "X", "Y" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::NetMessage.Common.Types.Vector3), global::NetMessage.Common.Types.Vector3.Parser, new[]{ "X", "Y", "Z" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::NetMessage.Common.Types.Quaternion), global::NetMessage.Common.Types.Quaternion.Parser, new[]{ "X", "Y", "Z", "W" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::NetMessage.Common.Types.Transform), global::NetMessage.Common.Types.Transform.Parser, new[]{ "Position", "Rotation", "Scale" }, null, null, null)})
          }));
    }
    #endregion
  }
}

#endregion Designer generated code
