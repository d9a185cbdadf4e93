/*
 * Defines the message payloads that pass between clients, the hub and servers. Most messages
 * derive from senderBase, which carries three GUIDs, or from senderBase_Version, which adds a
 * Version string. The order and inquiry state messages wrap a DATA object whose types are defined
 * with their JSON keys elsewhere in the namespace. A separate group of types describes publishing
 * a file update catalog, pending work and activation results. The chat and AI question messages
 * carry their own fields on top of the shared base.
 */
using PRITENIX.AI.Models;

namespace PRITENIX.HUB;

/// <summary>
/// Carries only the installation identifier and none of the senderBase GUIDs.
/// </summary>
public class DATA_FROM_SERVER__FOR_HUB__ConnectAsServer
{
	public Guid installationId { get; set; }
}

public class FROM_HUB__FOR_SERVER_Allowed : senderBase_Version
{
	public FROM_HUB__FOR_SERVER_Allowed() { }

	/// <summary>
	/// Copies the three GUIDs and Version from a client connect message; ChatUserId is not carried
	/// over, because this type has no such property.
	/// </summary>
	public FROM_HUB__FOR_SERVER_Allowed(DATA_FROM_CLIENT__FOR_HUB__ConnectAsClient fromHub)
	{
		_GUID_Active = fromHub._GUID_Active;
		_GUID_Next = fromHub._GUID_Next;
		_GUID_Activation = fromHub._GUID_Activation;
		Version = fromHub.Version;
	}
}

/// <summary>
/// Unlike the other order and inquiry state wrappers, this one derives from senderBase_Version and
/// adds a reference GUID next to its DATA payload.
/// </summary>
public class DATA_OBJEDNAVKAPOPTAVKA_SEND_State_GUIDs_Reference : senderBase_Version
{
	public Guid _GUID_ReferenceNumber { get; set; }
	public OBJEDNAVKAPOPTAVKA_SEND_State DATA { get; set; }
}

public class DATA_OBJEDNAVKAPOPTAVKA_SEND_Inquiry_OZ_State : senderBase
{
	public POPTAVKA_SEND_Inquiry_OZ_State DATA { get; set; }
}

/// <summary>
/// The FROM_HUB__FOR_SERVER_Allowed constructor copies each of these fields one by one, so a field
/// added here must also be added there or it is lost in that copy.
/// </summary>
public class senderBase
{
	public Guid _GUID_Active { get; set; }
	public Guid _GUID_Next { get; set; }
	public Guid _GUID_Activation { get; set; }
}

/// <summary>
/// Version has no initializer, so it stays null until it is set.
/// </summary>
public class senderBase_Version : senderBase
{
	public string Version { get; set; }
}

public class DATA_OBJEDNAVKAPOPTAVKA_SEND_Poptavka_Customer_State : senderBase
{
	public POPTAVKA_SEND_Inquiry_Customer_State DATA { get; set; }
}

public class DATA_OBJEDNAVKAPOPTAVKA_SEND_Order_OZ_State : senderBase
{
	public POPTAVKA_SEND_Order_OZ_State DATA { get; set; }
}

public class DATA_OBJEDNAVKAPOPTAVKA_SEND_Order_LOGISTIK_State : senderBase
{
	public POPTAVKA_SEND_Order_LOGISTIK_State DATA { get; set; }
}

public class DATA_COMPANY_INTERNAL_NOTE_EDIT : senderBase
{
	public DATA_COMPANY_INTERNAL_NOTE_EDIT_DATA DATA { get; set; }
}


/// <summary>
/// ChatUserId defaults to an empty string rather than null.
/// </summary>
public class DATA_FROM_CLIENT__FOR_HUB__ConnectAsClient : senderBase_Version
{
	public string ChatUserId { get; set; } = "";
}

public class DATA_FROM_HUB__FOR_SERVER__FileUpdatesChanged
{
	public string ServerId { get; set; } = string.Empty;
	public string Reason { get; set; } = string.Empty;
	public string ArtifactId { get; set; } = string.Empty;
	public string VersionId { get; set; } = string.Empty;
	public DateTime ChangedAtUtc { get; set; }
}

/// <summary>
/// Items starts as an empty list, so code that reads a newly built request never finds it null.
/// </summary>
public class FileUpdateCatalogPublishRequest
{
	public string ServerId { get; set; } = string.Empty;
	public string CatalogRevision { get; set; } = string.Empty;
	public List<FileUpdateCatalogItemDto> Items { get; set; } = new();
}

public class FileUpdateCatalogPublishResponse
{
	public string ServerId { get; set; } = string.Empty;
	public string CatalogRevision { get; set; } = string.Empty;
	public DateTime PublishedAtUtc { get; set; }
	/// <summary>
	/// ItemCount is a field of its own and is not computed from any list.
	/// </summary>
	public int ItemCount { get; set; }
}

public class FileUpdatePendingWorkResponse
{
	public string ServerId { get; set; } = string.Empty;
	public DateTime ServerTimeUtc { get; set; }
	public List<FileUpdateWorkItemDto> Work { get; set; } = new();
}

/// <summary>
/// Shares ArtifactId, VersionId, CatalogRevision, Sha256 and ActivationRequestId with
/// FileUpdateActivationResultRequest, so a result can be matched to the work item it reports on.
/// </summary>
public class FileUpdateWorkItemDto
{
	public string WorkType { get; set; } = string.Empty;
	public string ArtifactId { get; set; } = string.Empty;
	public string VersionId { get; set; } = string.Empty;
	public string CatalogRevision { get; set; } = string.Empty;
	public string Extension { get; set; } = string.Empty;
	public string Sha256 { get; set; } = string.Empty;
	public long SizeBytes { get; set; }
	public string ActivationRequestId { get; set; } = string.Empty;
	public DateTime RequestedAtUtc { get; set; }
}

public class FileUpdateActivationResultRequest
{
	public string ServerId { get; set; } = string.Empty;
	public string ArtifactId { get; set; } = string.Empty;
	public string VersionId { get; set; } = string.Empty;
	public string ActivationRequestId { get; set; } = string.Empty;
	public string CatalogRevision { get; set; } = string.Empty;
	public string Sha256 { get; set; } = string.Empty;
	/// <summary>
	/// Both flags default to false, so a result left unset reads as a failure that cannot be
	/// retried.
	/// </summary>
	public bool Succeeded { get; set; }
	public bool Retryable { get; set; }
	public string Message { get; set; } = string.Empty;
}

public class FileUpdateEventResponse
{
	public string VersionId { get; set; } = string.Empty;
	public string Status { get; set; } = string.Empty;
	public DateTime UpdatedAtUtc { get; set; }
}

public class DATA_FROM_CLIENT__FOR_HUB__Activate : senderBase_Version
{
	/// <summary>
	/// Neither field has a default, so both are null until set.
	/// </summary>
	public string ActivationCode { get; set; }
	public string ActivationEmail { get; set; }
}

public class DATA_FROM_CLIENT__FOR_HUB_ChatMessage : senderBase_Version
{
	public ChatMessage_DTO ChatMessage { get; set; }
}

public class DATA_FROM_CLIENT__FOR_HUB__Action : senderBase_Version
{
	public HUB_ActionType ActionType { get; set; }
	public string PowerUserKey { get; set; }
}

public class DATA_FROM_CLIENT__FOR_HUB__Switch : senderBase_Version
{
	/// <summary>
	/// UserCode carries the Obsolete attribute; every code property here is nullable, so any of
	/// them may be absent.
	/// </summary>
	[Obsolete]
	public string? UserCode { get; set; }
	public string? CompanyCode { get; set; }
	public string? BasicUserCode { get; set; }
	public string? PowerUserCode { get; set; }
}

public class ChatMessage_DTO
{
	public string Id { get; set; } = "";
	public string ThreadId { get; set; } = "";
	/// <summary>
	/// CompanyId, DocumentId and SenderId are nullable but start as empty strings, so null appears
	/// only when it is assigned or deserialized.
	/// </summary>
	public string? CompanyId { get; set; } = "";
	public string ThreadName { get; set; } = "";
	public string? DocumentId { get; set; } = "";
	public ChatDocumentLogisticRole DocumentLogisticRole { get; set; }
	public string? SenderId { get; set; } = "";
	public string SenderName { get; set; } = "";
	public string SenderEmail { get; set; } = "";

	public string Text { get; set; } = "";

	public DateTime CreatedAt { get; set; }

	public ChatDeliveryState Delivery { get; set; }

	/// <summary>
	/// Because ReadBy is a set, adding the same reader twice keeps a single entry; it starts empty
	/// but can still be set to null.
	/// </summary>
	public HashSet<string>? ReadBy { get; set; } = new();

	public bool IsDeleted { get; set; }
	public DateTime? DeletedAt { get; set; }
	public string? DeletedBy { get; set; }

	/// <summary>
	/// Attachments has no initializer and is null until assigned, unlike ReadBy.
	/// </summary>
	public List<ChatAttachment_DTO> Attachments { get; set; }
}

/// <summary>
/// A positional record, so each parameter becomes an init-only property and equality compares
/// values.
/// </summary>
public record ChatAttachment_DTO(
	string Id,
	string FileName,
	string ContentType,
	long Size,
	string Md5,
	string RelativeUrl);

public class DATA_FROM_CLIENT__FOR_HUB_ChatDeleteMessage : senderBase_Version
{
	public string ThreadId { get; set; } = "";
	public string MessageId { get; set; } = "";
}

public class DATA_FROM_CLIENT__FOR_HUB_GetActiveChats : senderBase_Version
{
	public string UserId { get; set; } = "";
}

public class DATA_FROM_CLIENT__FOR_HUB_ChatSetThreadClosed : senderBase_Version
{
	public string ThreadId { get; set; } = "";
	public string UserId { get; set; } = "";
	public bool IsClosed { get; set; }
}

public class DATA_FROM_CLIENT__FOR_HUB_ChatMarkThreadRead : senderBase_Version
{
	public string ThreadId { get; set; } = "";
	public string UserId { get; set; } = "";
}

/// <summary>
/// History starts empty, so a first question can be sent with no earlier turns.
/// </summary>
public class WelrovelAiQuestionRequest : senderBase
{
	public string Question { get; set; } = string.Empty;
	public List<WelrovelAiConversationTurn> History { get; set; } = new();
}

/// <summary>
/// Answer and Sources start empty rather than null.
/// </summary>
public class WelrovelAiAnswerResponse
{
	public string Answer { get; set; } = string.Empty;
	public List<string> Sources { get; set; } = new();
}
