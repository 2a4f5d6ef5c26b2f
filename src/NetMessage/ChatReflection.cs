/*
 * Builds the protobuf file descriptor for the Chat message and its nested ChatRequest and
 * ChatResponse types, and exposes it through Descriptor. The static constructor decodes an
 * embedded base64 serialized descriptor. It then links that descriptor to the Common descriptor it
 * depends on, and to the generated CLR classes and their parsers.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace NetMessage {

  /// <summary>Holder for reflection information generated from Chat.proto</summary>
  public static class ChatReflection {

    #region Descriptor
    /// <summary>File descriptor for Chat.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      get { return descriptor; }
    }
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// The runtime runs this before the first read of Descriptor. If it throws, every later use of
    /// the class raises a TypeInitializationException.
    /// </summary>
    static ChatReflection() {
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "CgpDaGF0LnByb3RvEgpOZXRNZXNzYWdlGgxDb21tb24ucHJvdG8ivgEKBENo",
            "YXQaYwoLQ2hhdFJlcXVlc3QSLgoJdXNlcl9kYXRhGAEgASgLMhsuTmV0TWVz",
            "c2FnZS5Db21tb24uVXNlckRhdGESEQoJdGFyZ2V0X2lwGAIgASgJEhEKCWNo",
            "YXRfZGF0YRgDIAEoCRpRCgxDaGF0UmVzcG9uc2USLgoJdXNlcl9kYXRhGAEg",
            "ASgLMhsuTmV0TWVzc2FnZS5Db21tb24uVXNlckRhdGESEQoJY2hhdF9kYXRh",
            "GAIgASgJYgZwcm90bzM="));
      // Reading CommonReflection.Descriptor here builds Common's descriptor first. Each name array
      // is bound to properties of the generated class, for example UserData, TargetIp and ChatData
      // for ChatRequest.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::NetMessage.CommonReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::NetMessage.Chat), global::NetMessage.Chat.Parser, null, null, null, new pbr::GeneratedClrTypeInfo[] { new pbr::GeneratedClrTypeInfo(typeof(global::NetMessage.Chat.Types.ChatRequest), global::NetMessage.Chat.Types.ChatRequest.Parser, new[]{ "UserData", "TargetIp", "ChatData" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::NetMessage.Chat.Types.ChatResponse), global::NetMessage.Chat.Types.ChatResponse.Parser, new[]{ "UserData", "ChatData" }, null, null, null)})
          }));
    }
    #endregion
  }
}

#endregion Designer generated code
