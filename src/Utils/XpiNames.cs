using System;
using System.Collections.Generic;
using System.Linq;

namespace TelraNo.Trip.Obsaria.Utils
{
  /// <summary>
  /// Defines all the XPI element names used in building XPI messages and parsing XPI message detail.
  /// </summary>
  /// <remarks>
  /// This class defines all the XPI message tags used or expected, grouped by XPI object type.
  /// Constants defined under the Message Types banner correspond to XPI message or object wrapper tags.
  /// Constants defined under the Message Data banner correspond to XPI message or object element tags.
  /// It also holds some constants that are useful but that don't qualify
  /// as proper XPI tags.
  /// The message data constants are grouped under wrapper messages by a combination of: lexical proximity in the source,
  /// and judgement calls by the writer of this class.  The actual containment relationship for a given data element
  /// basically depends on the context in which it appears - it must appear under the right message type to be valid XPI.
  /// </remarks>
  class XpiNames
  {
    // XPI Wrapper message types//
    #region Message Types
    /// <summary>
    /// XPI Batch request definition.
    /// </summary>
    public const string BatchRequest = "BATCH_REQ";

    /// <summary>
    /// XPI Batch response definition.
    /// </summary>
    public const string BatchResponse = "BATCH_RES";

    /// <summary>
    /// XPI Cluster design request definition.
    /// </summary>
    public const string ClusterDesignRequest = "CLUSTER_REQ";

    /// <summary>
    /// XPI Cluster design response definition.
    /// </summary>
    public const string ClusterDesignResponse = "CLUSTER_RES";
          
    /// <summary>
    /// XPI Query diagnostics request definition.
    /// </summary>
    public const string ComforterRequest = "COMFORTER_REQ";

    /// <summary>
    /// XPI Query diagnostics response definition.
    /// </summary>
    public const string ComforterResponse = "COMFORTER_RES";

    /// <summary>
    /// XPI Container List request definition.
    /// </summary>
    public const string ContainerListRequest = "CONTAINER_LIST_REQ";

    /// <summary>
    /// XPI Container List response definition.
    /// </summary>
    public const string ContainerListResponse = "CONTAINER_LIST_RES";

    /// <summary>
    /// XPI Container request definition.
    /// </summary>
    public const string ContainerRequest = "CONTAINER_REQ";

    /// <summary>
    /// XPI Container response definition.
    /// </summary>
    public const string ContainerResponse = "CONTAINER_RES";

    /// <summary>
    /// XPI DatabaseAccess List request definition.
    /// </summary>
    public const string DatabaseAccessListRequest = "BASE_ACCESS_LIST_REQ";

    /// <summary>
    /// XPI DatabaseAccess List response definition.
    /// </summary>
    public const string DatabaseAccessListResponse = "BASE_ACCESS_LIST_RES";

    /// <summary>
    /// XPI DatabaseAccess Request definition.
    /// </summary>
    public const string DatabaseAccessRequest = "ACCESS_REQ";

    /// <summary>
    /// XPI DatabaseAccess Response definition.
    /// </summary>
    public const string DatabaseAccessResponse = "ACCESS_RES";

    /// <summary>
    /// XPI Field list request definition.
    /// </summary>
    public const string DatabaseFieldListRequest = "FIELD_LIST_REQ";

    /// <summary>
    /// XPI Field list response definition.
    /// </summary>
    public const string DatabaseFieldListResponse = "FIELD_LIST_RES";

    /// <summary>
    /// XPI Database List request definition.
    /// </summary>
    public const string DatabaseListRequest = "BASE_LIST_REQ";

    /// <summary>
    /// XPI Database List response definition.
    /// </summary>
    public const string DatabaseListResponse = "BASE_LIST_RES";

    /// <summary>
    /// XPI Database Request definition.
    /// </summary>
    public const string DatabaseDesignRequest = "BASE_REQ";

    /// <summary>
    /// XPI Database Response definition.
    /// </summary>
    public const string DatabaseDesignResponse = "BASE_RES";

    /// <summary>
    /// XPI Delete request definition.
    /// </summary>
    public const string DeleteRequest = "DELETE_REQ";

    /// <summary>
    /// XPI Delete response definition.
    /// </summary>
    public const string DeleteResponse = "DELETE_RES";

    /// <summary>
    /// XPI Facet Request definition. 
    /// </summary>
    public const string FacetRequest = "FACET_REQ";

    /// <summary>
    /// XPI Facet Response definition.
    /// </summary>
    public const string FacetResponse = "FACET_RES";

    /// <summary>
    /// XPI Fetch Request definition. 
    /// </summary>
    public const string FetchRequest = "FETCH_REQ";

    /// <summary>
    /// XPI Fetch Response definition.
    /// </summary>
    public const string FetchResponse = "FETCH_RES";

    /// <summary>
    /// XPI Format List request definition.
    /// </summary>
    public const string FormatListRequest = "FORM_LIST_REQ";

    /// <summary>
    /// XPI Format List response definition.
    /// </summary>
    public const string FormatListResponse = "FORM_LIST_RES";

    /// <summary>
    /// XPI Format request definition.
    /// </summary>
    public const string FormatRequest = "FORM_REQ";

    /// <summary>
    /// XPI Format response definition.
    /// </summary>
    public const string FormatResponse = "FORM_RES";
    
    /// <summary>
    /// XPI Graph request definition.
    /// </summary>
    public const string GraphRequest = "GRAPH_REQ";

    /// <summary>
    /// XPI Graph response definition.
    /// </summary>
    public const string GraphResponse = "GRAPH_RES";
  
    /// <summary>
    /// XPI Group Access List request definition.
    /// </summary>
    public const string GroupAccessListRequest = "GROUP_ACCESS_LIST_REQ";

    /// <summary>
    /// XPI Group Access List response definition.
    /// </summary>
    public const string GroupAccessListResponse = "GROUP_ACCESS_LIST_RES";

    /// <summary>
    /// XPI Group List request definition.
    /// </summary>
    public const string GroupListRequest = "GROUP_LIST_REQ";

    /// <summary>
    /// XPI Group List response definition.
    /// </summary>
    public const string GroupListResponse = "GROUP_LIST_RES";

    /// <summary>
    /// XPI Group request definition.
    /// </summary>
    public const string GroupRequest = "GROUP_REQ";

    /// <summary>
    /// XPI Group response definition.
    /// </summary>
    public const string GroupResponse = "GROUP_RES";

    /// <summary>
    /// XPI hitvector request definition.
    /// </summary>
    public const string HitVectorRequest = "HITVECTOR_REQ";

    /// <summary>
    /// XPI hitvector response definition.
    /// </summary>
    public const string HitVectorResponse = "HITVECTOR_RES";

    /// <summary>
    /// XPI Insert request definition. 
    /// </summary>
    public const string InsertRequest = "INSERT_REQ";

    /// <summary>
    /// XPI Insert response definition.
    /// </summary>
    public const string InsertResponse = "INSERT_RES";

    /// <summary>
    /// XPI Kernelwindow request definition.
    /// </summary>
    public const string KernelWindowRequest = "WINDOW_REQ";

    /// <summary>
    /// XPI Kernelwindow response definition.
    /// </summary>
    public const string KernelWindowResponse = "WINDOW_RES";

    /// <summary>
    /// XPI Null request definition.
    /// </summary>
    public const string NullRequest = "NULL_REQ";

    /// <summary>
    /// XPI Null response definition.
    /// </summary>
    public const string NullResponse = "NULL_RES";

    /// <summary>
    /// XPI Procedure list request definition.
    /// </summary>
    public const string ProcedureListRequest = "PROC_LIST_REQ";

    /// <summary>
    /// XPI Procedure list response definition.
    /// </summary>
    public const string ProcedureListResponse = "PROC_LIST_RES";

    /// <summary>
    /// XPI Procedure request definition.
    /// </summary>
    public const string ProcedureRequest = "PROC_REQ";

    /// <summary>
    /// XPI Procedure response definition.
    /// </summary>
    public const string ProcedureResponse = "PROC_RES";

    /// <summary>
    /// XPI Query request definition.
    /// </summary>
    public const string QueryRequest = "QUERY_REQ";

    /// <summary>
    /// XPI Query response definition.
    /// </summary>
    public const string QueryResponse = "QUERY_RES";

    /// <summary>
    /// XPI RCS inspection request definition.
    /// </summary>
    public const string RcsRequest = "RCS_REQ";

    /// <summary>
    /// XPI RCS inspection response definition.
    /// </summary>
    public const string RcsResponse = "RCS_RES";

    /// <summary>
    /// XPI Session request definition.
    /// </summary>
    public const string SessionRequest = "SESSION_REQ";

    /// <summary>
    /// XPI Session response definition.
    /// </summary>
    public const string SessionResponse = "SESSION_RES";

    /// <summary>
    /// XPI Stream request definition.
    /// </summary>
    public const string StreamRequest = "STREAM_REQ";

    /// <summary>
    /// XPI Stream response definition.
    /// </summary>
    public const string StreamResponse = "STREAM_RES";
    
    /// <summary>
    /// XPI Subsystem list request definition.
    /// </summary>
    public const string SubsystemListRequest = "SUBSYSTEM_LIST_REQ";

    /// <summary>
    /// XPI Subsystem list response definition.
    /// </summary>
    public const string SubsystemListResponse = "SUBSYSTEM_LIST_RES";

    /// <summary>
    /// XPI Subsystem request definition.
    /// </summary>
    public const string SubsystemRequest = "SUBSYSTEM_REQ";

    /// <summary>
    /// XPI Subsystem response definition.
    /// </summary>
    public const string SubsystemResponse = "SUBSYSTEM_RES";
    
    /// <summary>
    /// XPI System request definition.
    /// </summary>
    public const string SystemRequest = "SYSTEM_REQ";

    /// <summary>
    /// XPI System response definition.
    /// </summary>
    public const string SystemResponse = "SYSTEM_RES";

    /// <summary>
    /// XPI Task request definition.
    /// </summary>
    public const string TaskRequest = "TASK_REQ";

    /// <summary>
    /// XPI Task response definition.
    /// </summary>
    public const string TaskResponse = "TASK_RES";

    /// <summary>
    /// XPI Term request definition.
    /// </summary>
    public const string TermRequest = "TERM_REQ";

    /// <summary>
    /// XPI Term response definition.
    /// </summary>
    public const string TermResponse = "TERM_RES";
    
    /// <summary>
    /// XPI Update request definition. 
    /// </summary>
    public const string UpdateRequest = "UPDATE_REQ";

    /// <summary>
    /// XPI Update response definition.
    /// </summary>
    public const string UpdateResponse = "UPDATE_RES";
      
    /// <summary>
    /// XPI User Access List request definition.
    /// </summary>
    public const string UserAccessListRequest = "USER_ACCESS_LIST_REQ";

    /// <summary>
    /// XPI User Access List response definition.
    /// </summary>
    public const string UserAccessListResponse = "USER_ACCESS_LIST_RES";

    /// <summary>
    /// XPI User List request definition.
    /// </summary>
    public const string UserListRequest = "USER_LIST_REQ";

    /// <summary>
    /// XPI User List response definition.
    /// </summary>
    public const string UserListResponse = "USER_LIST_RES";

    /// <summary>
    /// XPI User request definition.
    /// </summary>
    public const string UserRequest = "USER_REQ";

    /// <summary>
    /// XPI User response definition.
    /// </summary>
    public const string UserResponse = "USER_RES";

    /// <summary>
    /// XPI XML stream request definition.
    /// </summary>
    public const string XmlFragmentSetRequest = "XML_FRAGMENT_SET_REQ";

    /// <summary>
    /// XPI XML stream response definition.
    /// </summary>
    public const string XmlFragmentSetResponse = "FRAGMENTSET";

    /// <summary>
    /// XPI notify message wrapper.
    /// </summary>
    public const string Notification = "NOTIFY";

    /// <summary>
    /// XPI notify response wrapper.
    /// </summary>
    public const string NotificationResponse = "NOTIFY_RES";

    /// <summary>
    /// XPI encryption version indicator tag.
    /// </summary>
    public const string EncryptionVersion = "ENCRYPT_VER";

    /// <summary>
    /// XPI encryption version indicator string "805".
    /// </summary>
    public const string EncryptVersion805 = "805";

    /// <summary>
    /// XPI encryption version indicator string "806".
    /// </summary>
    public const string EncryptVersion806 = "806";

    //Proxy messages

    /// <summary>
    /// XPI Proxy Fetch Request definition. 
    /// </summary>
    public const string ProxyFetchRequest = "PROXY_FETCH_REQ";

    /// <summary>
    /// XPI Proxy Fetch Response definition. 
    /// </summary>
    public const string ProxyFetchResponse = "PROXY_FETCH_RES";

    /// <summary>
    /// XPI Proxy Authentication Request definition. 
    /// </summary>
    public const string ProxyAuthRequest = "PROXY_AUTH_REQ";

    /// <summary>
    /// XPI Proxy Authentication Response definition. 
    /// </summary>
    public const string ProxyAuthResponse = "PROXY_AUTH_RES";

    /// <summary>
    /// XPI Proxy Xpi Request definition. 
    /// </summary>
    public const string ProxyXpiRequest = "PROXY_XPI_REQ";

    /// <summary>
    /// XPI Proxy Xpi Response definition. 
    /// </summary>
    public const string ProxyXpiResponse = "PROXY_XPI_RES";

    /// <summary>
    /// XPI Proxy Systemprops Request definition. 
    /// </summary>
    public const string ProxySysPropsRequest = "PROXY_SYSPROPS_REQ";

    /// <summary>
    /// XPI Proxy Systemprops Response definition. 
    /// </summary>
    public const string ProxySysPropsResponse = "PROXY_SYSPROPS_RES";

    /// <summary>
    /// XPI Proxy Cluster List Request definition. 
    /// </summary>
    public const string ProxyClusterListRequest = "PROXY_CLUSTER_LIST_REQ";

    /// <summary>
    /// XPI Proxy Cluster List Response definition. 
    /// </summary>
    public const string ProxyClusterListResponse = "PROXY_CLUSTER_LIST_RES";

    /// <summary>
    /// XPI Proxy Cluster Request definition. 
    /// </summary>
    public const string ProxyClusterRequest = "PROXY_CLUSTER_REQ";

    /// <summary>
    /// XPI Proxy Cluster Response definition. 
    /// </summary>
    public const string ProxyClusterResponse = "PROXY_CLUSTER_RES";

    /// <summary>
    /// XPI Proxy Host List Request definition. 
    /// </summary>
    public const string ProxyHostListRequest = "PROXY_HOST_LIST_REQ";

    /// <summary>
    /// XPI Proxy Host List Response definition. 
    /// </summary>
    public const string ProxyHostListResponse = "PROXY_HOST_LIST_RES";

    /// <summary>
    /// XPI Proxy Host Request definition. 
    /// </summary>
    public const string ProxyHostRequest = "PROXY_HOST_REQ";

    /// <summary>
    /// XPI Proxy Host Response definition. 
    /// </summary>
    public const string ProxyHostResponse = "PROXY_HOST_RES";

    /// <summary>
    /// XPI Proxy Replica Set List Request definition. 
    /// </summary>
    public const string ProxyReplicaSetListRequest = "PROXY_REPSET_LIST_REQ";

    /// <summary>
    /// XPI Proxy Replica Set List Response definition. 
    /// </summary>
    public const string ProxyReplicaSetListResponse = "PROXY_REPSET_LIST_RES";

    /// <summary>
    /// XPI Proxy Replica Set Request definition. 
    /// </summary>
    public const string ProxyReplicaSetRequest = "PROXY_REPSET_REQ";

    /// <summary>
    /// XPI Proxy Replica Set Response definition. 
    /// </summary>
    public const string ProxyReplicaSetResponse = "PROXY_REPSET_RES";

    #endregion

    #region Message Data

    #region General Element Data
    // General Element and Attribute Data //
    /// <summary>
    /// XPI $SID macro definition (as it appears in request data).
    /// </summary>
    public const string MacroSessionId = "$SID";

    /// <summary>
    /// XPI $USER macro definition (as it appears in request data).
    /// </summary>
    public const string MacroUsername = "$USER";

    /// <summary>
    /// XPI Session ID element definition.
    /// </summary>
    public const string SessionId = "SESSION";

    /// <summary>
    /// XPI Operation definition. 
    /// </summary>
    public const string Operation = "OP";

    /// <summary>
    /// XPI Name definition. 
    /// </summary>
    public const string Name = "NAME";

    /// <summary>
    /// XPI NewName definition. 
    /// </summary>
    public const string NewName = "NEWNAME";

    /// <summary>
    /// XPI Database definition. 
    /// </summary>
    public const string Database = "BASE";

    /// <summary>
    /// XPI Cluster definition. 
    /// </summary>
    public const string Cluster = "CLUSTER";

    /// <summary>
    /// XPI Field definition. 
    /// </summary>
    public const string Field = "FIELD";

    /// <summary>
    /// XPI Thesaurus definition. 
    /// </summary>
    public const string Thesaurus = "THES";

    /// <summary>
    /// XPI Type definition. 
    /// </summary>
    public const string Type = "TYPE";

    /// <summary>
    /// XPI User definition. 
    /// </summary>
    public const string User = "USER";

    /// <summary>
    /// XPI Group definition. 
    /// </summary>
    public const string Group = "GROUP";

    /// <summary>
    /// XPI Member definition. 
    /// </summary>
    public const string Member = "MEMBER";

    /// <summary>
    /// XPI Password definition. 
    /// </summary>
    public const string Password = "PASSWORD";
    
    /// <summary>
    /// XPI Owner definition. 
    /// </summary>
    public const string Owner = "OWNER";
    
    /// <summary>
    /// XPI Value definition. 
    /// </summary>
    public const string Value = "VALUE";

    /// <summary>
    /// XPI true literal.
    /// </summary>
    public const string True = "T";

    /// <summary>
    /// XPI false literal.
    /// </summary>
    public const string False = "F";

    /// <summary>
    /// XPI Update definition. 
    /// </summary>
    public const string Update = "UPDATE";

    /// <summary>
    /// XPI Replace definition. 
    /// </summary>
    public const string Replace = "REPLACE";

    /// <summary>
    /// XPI Number definition. 
    /// </summary>
    public const string Number = "NR";

    /// <summary>
    /// XPI Filename definition. 
    /// </summary>
    public const string Filename = "FILENAME";

    /// <summary>
    /// XPI Dirname definition. 
    /// </summary>
    public const string Dirname = "DIRNAME";

    /// <summary>
    /// XPI All definition. 
    /// </summary>
    public const string All = "ALL";

    /// <summary>
    /// XPI Max definition.
    /// </summary>
    public const string Max = "MAX";

    /// <summary>
    /// XPI Rank definition. 
    /// </summary>
    public const string Rank = "RANK";

    /// <summary>
    /// XPI RawRank definition. 
    /// </summary>
    public const string RawRank = "RAWRANK";

    /// <summary>
    /// XPI Server or TRIPserver (or proxy server) definition. 
    /// </summary>
    public const string Server = "HOST";

    /// <summary>
    /// XPI Property definition. 
    /// </summary>
    public const string Property = "PROPERTY";

    /// <summary>
    /// XPI Encrypted definition.
    /// </summary>
    public const string Encrypted = "ENCRYPTED";

    /// <summary>
    /// XPI Delete definition. 
    /// </summary>
    public const string Delete = "DELETE";

    /// <summary>
    /// XPI Publication definition. 
    /// </summary>
    public const string Publication = "PUB";
    
    /// <summary>
    /// XPI Mode definition. 
    /// </summary>
    public const string Mode = "MODE";
    
    /// <summary>
    /// XPI Unique job ID definition. 
    /// </summary>
    public const string JobId = "JOB_ID";

    /// <summary>
    /// XPI XpiLog messages enable/disable flag.
    /// </summary>
    public const string XpiLog = "XPI_LOG";

    /// <summary>
    /// XPI ApiLog messages enable/disable flag.
    /// </summary>
    public const string ApiLog = "API_LOG";

    /// <summary>
    /// XPI Log message Information level flag.
    /// </summary>
    public const string LogLevel = "LEVEL";

    /// <summary>
    /// XPI EncodeLog flag.
    /// </summary>
    public const string EncodeLog = "ENCODE";

    #endregion

    #region Message or Object Operations
    // XPI Object Operation Types //
    /// <summary>
    /// XPI Create operation definition. 
    /// </summary>
    public const string OperationCreate = "CREATE";
    /// <summary>
    /// XPI Delete operation definition. 
    /// </summary>
    public const string OperationDelete = "DELETE";
    /// <summary>
    /// XPI Add operation definition. 
    /// </summary>
    public const string OperationAdd = "ADD";
    /// <summary>
    /// XPI Remove operation definition. 
    /// </summary>
    public const string OperationRemove = "REMOVE";
    /// <summary>
    /// XPI Get operation definition. 
    /// </summary>
    public const string OperationGet = "GET";
    /// <summary>
    /// XPI "Bulk" Get operation definition. 
    /// </summary>
    public const string OperationBulkGet = "BULK_GET";
    /// <summary>
    /// XPI Put operation definition. 
    /// </summary>
    public const string OperationPut = "PUT";
    /// <summary>
    /// XPI Copy operation definition. 
    /// </summary>
    public const string OperationCopy = "COPY";
    /// <summary>
    /// XPI Rename operation definition. 
    /// </summary>
    public const string OperationRename = "RENAME";
    /// <summary>
    /// XPI Test operation definition. 
    /// </summary>
    public const string OperationTest = "TEST";
    /// <summary>
    /// XPI Transfer ownership operation definition. 
    /// </summary>
    public const string OperationTransfer = "NEWMGR";
    /// <summary>
    /// XPI Export operation definition. 
    /// </summary>
    public const string OperationExport = "EXPORT";
    /// <summary>
    /// XPI Import operation definition. 
    /// </summary>
    public const string OperationImport = "IMPORT";
    /// <summary>
    /// XPI Clone operation definition. 
    /// </summary>
    public const string OperationClone = "CLONE";
    #endregion

    #region Status and Error codes
    /// <summary>
    /// XPI Statuscode Tag. 
    /// </summary>
    public const string StatusCode = "RC";
    /// <summary>
    /// XPI Messages wrapper Definition. 
    /// </summary>
    public const string Messages = "MSGS";
    /// <summary>
    /// XPI Message Tag. 
    /// </summary>
    public const string Message = "MSG";

    /// <summary>
    /// XPI Error element definition.
    /// </summary>
    public const string Error = "ERROR";
    #endregion

    #region Control Objects
    // Control Object data elements //

    /// <summary>
    /// XPI Control Object wrapper definition. 
    /// </summary>
    public const string ControlObject = "OBJECT";
    /// <summary>
    /// XPI Control Object Type definition. 
    /// </summary>
    public const string ControlObjectType = "TYPE";
    /// <summary>
    /// XPI Control Object Name definition.
    /// </summary>
    public const string ControlObjectName = "NAME";
    /// <summary>
    /// XPI Control Object Creator (user or subsystem) definition. 
    /// </summary>
    public const string ControlObjectCreator = "OWNER";

    /// <summary>
    /// XPI Control Object Creation date definition.
    /// </summary>
    public const string ControlObjectCreateDate = "CDATE";

    /// <summary>
    /// XPI Control Object Creation time definition.
    /// </summary>
    public const string ControlObjectCreateTime = "CTIME";

    /// <summary>
    /// XPI Control Object Modification date definition.
    /// </summary>
    public const string ControlObjectModifyDate = "MDATE";

    /// <summary>
    /// XPI Control Object Modification time definition.
    /// </summary>
    public const string ControlObjectModifyTime = "MTIME";

    /// <summary>
    /// XPI Control Object Comment definition. 
    /// </summary>
    public const string Comment = "COMMENT";
    #endregion

    #region List data
    // List data// 
    /// <summary>
    /// XPI From record number definition. 
    /// </summary>
    public const string From = "FROM";

    /// <summary>
    /// XPI To record number definition. 
    /// </summary>
    public const string To = "TO";

    /// <summary>
    /// XPI Line definition indicates which element of a selection to return info for instead of the whole thing. 
    /// </summary>
    public const string Line = "L";

    /// <summary>
    /// XPI ID definition indicates which element of a selection to return info for instead of the whole thing. 
    /// </summary>
    public const string Id = "ID";

    /// <summary>
    /// XPI Display format (ms or msw) definition. 
    /// </summary>
    public const string Display = "DISPLAY";

    /// <summary>
    /// XPI Full definition flag to return all available options in a subset of all available options.
    /// As in, full set of output formats. 
    /// </summary>
    public const string Full = "FULL";

    /// <summary>
    /// XPI Ordinal indicator determines whether the output data is ordered for human consumption or machine specific
    /// (proximity to certain control object types indicates the ordinal is for the following member or object). 
    /// </summary>
    public const string Ordinal = "ORDINAL";

    /// <summary>
    /// XPI continue on error flag.
    /// </summary>
    public const string ContinueOnError = "CONT";
    #endregion

    #region DatabaseAccess element data
    /// <summary>
    /// XPI DatabaseAccess ReadLevel definition.
    /// </summary>
    public const string DatabaseAccessReadLevel = "READ";
    /// <summary>
    /// XPI DatabaseAccess WriteLevel definition.
    /// </summary>
    public const string DatabaseAccessWriteLevel = "WRITE";
    /// <summary>
    /// XPI DatabaseAccess All definition.
    /// </summary>
    public const string DatabaseAccessAll = "ALL";
    /// <summary>
    /// XPI DatabaseAccess Selected definition.
    /// </summary>
    public const string DatabaseAccessSelected = "SEL";
    /// <summary>
    /// XPI DatabaseAccess None definition.
    /// </summary>
    public const string DatabaseAccessNone = "NONE";
    /// <summary>
    /// XPI DatabaseAccess Scope definition.
    /// </summary>
    public const string DatabaseAccessScope = "SCOPE";
    /// <summary>
    /// XPI DatabseAccess Field definition.
    /// </summary>
    public const string DatabaseAccessField = "FIELD";
    /// <summary>
    /// XPI DatabaseAccess FieldNumber definition.
    /// </summary>
    public const string DatabaseAccessFieldNumber = "NR";
    #endregion

    #region Cluster element data

    /// <summary>
    /// XPI Cluster Members definition.
    /// </summary>
    public const string ClusterMembers = "MEMBERS";
    /// <summary>
    /// XPI Cluster GET_DESIGNS operation definition.
    /// </summary>
    public const string ClusterOperationGetDesigns = "GET_DESIGNS";
    /// <summary>
    /// XPI Cluster RESOLVE definition.
    /// </summary>
    public const string ClusterResolveDatabases = "RESOLVE";
    /// <summary>
    /// XPI Cluster MERGE definition.
    /// </summary>
    public const string ClusterMergeDesigns = "MERGE";
    #endregion

    #region Database element data
    // Database element data //

    /// <summary>
    /// XPI Database design data definition.
    /// </summary>
    public const string DatabaseDesign = "DESIGN";

    /// <summary>
    /// XPI Database Status definition.
    /// </summary>
    public const string DatabaseOperationStatus = "STATUS";

    /// <summary>
    /// XPI Database Delete Field operation definition.
    /// </summary>
    public const string DatabaseOperationDeleteField = "DELFIELD";

    /// <summary>
    /// XPI Database Validate Field operation definition.
    /// </summary>
    public const string DatabaseOperationValidateField = "VALFIELD";

    /// <summary>
    /// XPI Database Create Field Group operation definition.
    /// </summary>
    public const string DatabaseOperationCreateFieldGroup = "CREFIELDGRP";

    /// <summary>
    /// XPI Database Update Field Group operation definition.
    /// </summary>
    public const string DatabaseOperationUpdateFieldGroup = "UPDFIELDGRP";

    /// <summary>
    /// XPI Database Delete Field Group operation definition.
    /// </summary>
    public const string DatabaseOperationDeleteFieldGroup = "DELFIELDGRP";

    /// <summary>
    /// XPI Database Rename Field Group operation definition.
    /// </summary>
    public const string DatabaseOperationRenameFieldGroup = "RENFIELDGRP";

    /// <summary>
    /// XPI Database Validate Foreign Key operation definition.
    /// </summary>
    public const string DatabaseOperationValidateForeignKey = "VALFORKEY";

    /// <summary>
    /// XPI Database Delete Foreign Key operation definition.
    /// </summary>
    public const string DatabaseOperationDeleteForeignKey = "DELFORKEY";

    /// <summary>
    /// XPI Database Clear Foreign Keys operation definition.
    /// </summary>
    public const string DatabaseOperationClearForeignKeys = "CLRFORKEYS";

    /// <summary>
    /// XPI Database Field number definition.
    /// </summary>
    public const string DatabaseFieldNumber = "NR";

    /// <summary>
    /// XPI Database export files definition.
    /// </summary>
    public const string DatabaseExportFiles = "FILES";

    /// <summary>
    /// XPI Database General properties definition.
    /// </summary>
    public const string DatabaseGeneralProperties = "GENERAL";

    /// <summary>
    /// XPI Database object BAF file definition.
    /// </summary>
    public const string DatabaseBafFile = "BAF";

    /// <summary>
    /// XPI Database object BIF (Field Specification) file definition.
    /// </summary>
    public const string DatabaseBifFile = "BIF";

    /// <summary>
    /// XPI Database object VIF (View Specification) file definition.
    /// </summary>
    public const string DatabaseVifFile = "VIF";

    /// <summary>
    /// XPI Database file transaction log file definition.
    /// </summary>
    public const string DatabaseLogFile = "LOG";

    /// <summary>
    /// XPI Database special searchable characters definition.
    /// </summary>
    public const string DatabaseSpecialSearchableCharacters = "SEARCH";

    /// <summary>
    /// XPI Database load Application Service Engine presubmission string definition.
    /// </summary>
    public const string DatabaseLoadAsePre = "LOAD_ASE_PRE";

    /// <summary>
    /// XPI Database load Application Service Engine presubmission string definition.
    /// </summary>
    public const string DatabaseLoadAsePost = "LOAD_ASE_POST";

    /// <summary>
    /// XPI Database Part Name field specification definition.
    /// </summary>
    public const string DatabasePartNameField = "PID";

    /// <summary>
    /// XPI Database file Character set specification definition.
    /// </summary>
    public const string DatabaseCharacterSet = "CHARSET";

    /// <summary>
    /// XPI Database file language specification definition.
    /// </summary>
    public const string DatabaseLanguage = "LANG";

    /// <summary>
    /// XPI Database application ID definition.
    /// </summary>
    public const string DatabaseApplicationId = "APPL_ID";

    /// <summary>
    /// XPI Database default output format specification definition.
    /// </summary>
    public const string DatabaseDefaultOutputFormat = "REPORT";

    /// <summary>
    /// XPI Database default entry (input) form specification definition.
    /// </summary>
    public const string DatabaseDefaultEntryForm = "EFORM";

    /// <summary>
    /// XPI Database Record Name field specification definition.
    /// </summary>
    public const string DatabaseRecordNameField = "RID";

    /// <summary>
    /// XPI Database default record number field definition.
    /// </summary>
    public const string DatabaseRecordNumberField = "RECNR";

    /// <summary>
    /// XPI Database character folding class definition.
    /// </summary>
    public const string DatabaseCharacterFoldingClass = "FOLDING";

    /// <summary>
    /// XPI Database submission queue name definition.
    /// </summary>
    public const string DatabaseSubmitQueueName = "SUB_QUE";

    /// <summary>
    /// XPI Database pre-submit Application Service Engine directive string definition.
    /// </summary>
    public const string DatabaseSubmitAsePre = "SUB_ASE_PRE";

    /// <summary>
    /// XPI Database post-submit Application Service Engine directive string definition.
    /// </summary>
    public const string DatabaseSubmitAsePost = "SUB_ASE_POST";

    /// <summary>
    /// XPI Database XML document flag.
    /// </summary>
    public const string DatabaseIsXML = "XML";

    /// <summary>
    /// XPI Database graph flag.
    /// </summary>
    public const string DatabaseIsGraph = "GRAPH";

    /// <summary>
    /// XPI Database connector flag.
    /// </summary>
    public const string DatabaseIsConnector = "CONNECTOR";

    /// <summary>
    /// XPI Database Chinese language flag.
    /// </summary>
    public const string DatabaseIsChinese = "CHINESE";

    /// <summary>
    /// XPI Database encrypted flag.
    /// </summary>
    public const string DatabaseIsCrypted = "CRYPTED";

    /// <summary>
    /// XPI Database automatic reorganization flag.
    /// </summary>
    public const string DatabaseAutoReorg = "REORG";

    /// <summary>
    /// XPI Database auditing enable flag.
    /// </summary>
    public const string DatabaseUsesAuditLog = "AUDIT";

    /// <summary>
    /// XPI Database delete logging enable flag.
    /// </summary>
    public const string DatabaseLogsDeletes = "LOG_DEL";

    /// <summary>
    /// XPI Database submit options  definition.
    /// </summary>
    public const string DatabaseSubmitOptions = "SUB_OPT";

    /// <summary>
    /// XPI Database indexing mode definition.
    /// </summary>
    public const string DatabaseIndexingProperties = "INDEXING";

    /// <summary>
    /// XPI Database sentence begin specification for parsing definition.
    /// </summary>
    public const string DatabaseSentenceBeginSpec = "SENT_BEG_SPEC";

    /// <summary>
    /// XPI Database sentence separator specification for parsing definition.
    /// </summary>
    public const string DatabaseSentenceSeparatorSpec = "SENT_SEP_SPEC";

    /// <summary>
    /// XPI Database paragraph separator specification for parsing definition.
    /// </summary>
    public const string DatabaseParagraphSeparatorSpec = "PARA_SEP_SPEC";

    /// <summary>
    /// XPI Database sentence end characters specification for parsing definition.
    /// </summary>
    public const string DatabaseSentenceEndCharacters = "SENT_END_CHARS";

    /// <summary>
    /// XPI Database sentence begin characters specification for parsing definition.
    /// </summary>
    public const string DatabaseSentenceBeginCharacters = "SENT_BEG_CHARS";

    /// <summary>
    /// XPI Database ignore characters specification for parsing definition.
    /// </summary>
    public const string DatabaseIgnoreCharacters = "IGNORE_CHARS";

    /// <summary>
    /// XPI Database Sentence Parsing enable/required flag.
    /// </summary>
    public const string DatabaseSentenceCheckRequired = "SENT_PARSE";

    /// <summary>
    /// XPI Database Paragraph Parsing enable/required flag.
    /// </summary>
    public const string DatabaseParagraphCheckRequired = "PARA_PARSE";

    /// <summary>
    /// XPI Database Sentence End required flag.
    /// </summary>
    public const string DatabaseSentenceEndRequired = "SENT_END_REQ";

    /// <summary>
    /// XPI Database Sentence Begin required flag.
    /// </summary>
    public const string DatabaseSentenceBeginRequired = "SENT_BEG_REQ";

    /// <summary>
    /// XPI Database fields collection wrapper tag.
    /// </summary>
    public const string DatabaseFieldsCollection = "FIELDS";

    /// <summary>
    /// XPI Database field groups collection wrapper tag.
    /// </summary>
    public const string DatabaseFieldGroupsCollection = "FIELD_GROUPS";

    /// <summary>
    /// XPI Database report formats collection wrapper tag.
    /// </summary>
    public const string DatabaseOutputFormatsCollection = "REPORTS";

    /// <summary>
    /// XPI Database entry forms collection wrapper tag.
    /// </summary>
    public const string DatabaseEntryFormsCollection = "EFORMS";

    /// <summary>
    /// XPI Database format tag.
    /// </summary>
    public const string DatabaseFormat = "FORM";

    /// <summary>
    /// XPI Database current status tag.
    /// </summary>
    public const string DatabaseStatus = "STATUS";

    /// <summary>
    /// XPI Database record count "number of records" tag.
    /// </summary>
    public const string DatabaseRecordCount = "COUNT";

    /// <summary>
    /// XPI Database last update timestamp tag.
    /// </summary>
    public const string DatabaseLastUpdate = "LAST_UPDATE";

    /// <summary>
    /// XPI Database last index timestamp tag.
    /// </summary>
    public const string DatabaseLastIndex = "LAST_INDEX";

    /// <summary>
    /// XPI Database defragmentation status tag.
    /// </summary>
    public const string DatabaseDefragStatus = "DEFRAG";

    /// <summary>
    /// XPI Database Classification Container name.
    /// </summary>
    public const string DatabaseClassificationContainer = "CONTAINER";

    /// <summary>
    /// Extended type designator for General and Integrity info
    /// </summary>
    public const string DatabaseExtendedType = "EXTYPE";

    /// <summary>
    /// An alternate designator for extended types in some responses
    /// </summary>
    public const string DatabaseXmlType = "XMLTYPE";

    /// <summary>
    /// User level extended type.
    /// </summary>
    public const string DatabaseExtendedTypeUser = "USER";

    /// <summary>
    /// System level extended type.
    /// </summary>
    public const string DatabaseExtendedTypeSystem = "SYSTEM";

    /// <summary>
    /// Demo level extended type.
    /// </summary>
    public const string DatabaseExtendedTypeDemo = "DEMO";

    /// <summary>
    /// Classification Container level extended type.
    /// </summary>
    public const string DatabaseExtendedTypeClass = "CLASSES";

    /// <summary>
    /// Integrity rules top-level container.
    /// </summary>
    public const string DatabaseIntegrityRules = "INTEGRITY_RULES";

    /// <summary>
    /// Integrity rule element.
    /// </summary>
    public const string DatabaseIntegrityRule = "RULE";

    /// <summary>
    /// TYPE attribute, but possibly misused for something else.
    /// </summary>
    public const string DatabaseIntegrityType = "TYPE";

    /// <summary>
    /// List style designator for inbound rules.
    /// </summary>
    public const string DatabaseIntegrityIncoming = "INCOMING";

    /// <summary>
    /// List style designator for outbound rules.
    /// </summary>
    public const string DatabaseIntegrityOutgoing = "OUTGOING";

    /// <summary>
    /// Key field in rule element.
    /// </summary>
    public const string DatabaseIntegritySource = "KEY";

    /// <summary>
    /// Linkbase attribute of rule element.   USES XML_DB_LINKBASE
    /// </summary>
    public const string DatabaseIntegrityTargetDb = "LINKDB";

    /// <summary>
    /// Linkfield attribute in rule element.  USES XML_DB_LINKFIELD
    /// </summary>
    public const string DatabaseIntegrityTargetFld = "LINKFLD";

    /// <summary>
    /// Update attribute of rule element.
    /// </summary>
    public const string DatabaseIntegrityUpdateType = "UPDATE";

    /// <summary>
    /// Delete attribute of rule element.
    /// </summary>
    public const string DatabaseIntegrityDeleteType = "DELETE";

    /// <summary>
    /// Restrict attribute of rule element.
    /// </summary>
    public const string DatabaseIntegrityRestrict = "RESTRICT";

    /// <summary>
    /// Cascade attribute of rule element.
    /// </summary>
    public const string DatabaseIntegrityCascade = "CASCADE";

    /// <summary>
    /// No Action attribute of rule element.
    /// </summary>
    public const string DatabaseIntegrityNoAction = "NO_ACTION";

    /// <summary>
    /// set null attribute of rule element
    /// </summary>
    public const string DatabaseIntegritySetNull = "SET_NULL";

    /// <summary>
    /// Set default attribute of rule element.
    /// </summary>
    public const string DatabaseIntegritySetDefault = "SET_DEFAULT";

    /// <summary>
    /// XPI Database object diagnostic function operation definition.
    /// </summary>
    public const string DatabaseOperationDiagnose = "DIAGNOSE";

    /// <summary>
    /// XPI Database DIAGNOSE phase selection definition. One of <see cref="XpiEnum.DiagnosisState"/>
    /// </summary>
    public const string DatabaseDiagnosePhase = "PHASE";

    /// <summary>
    /// XPI Database DIAGNOSE summary structure definition.
    /// </summary>
    public const string DatabaseDiagnoseSummary = "SUMMARY";

    /// <summary>
    /// XPI Database DIAGNOSE summary error element definition.
    /// </summary>
    public const string DatabaseDiagnoseSummaryErrors = "ERRORS";

    /// <summary>
    /// XPI Database DIAGNOSE error element definition.
    /// </summary>
    public const string DatabaseDiagnoseError = "ERROR";

    /// <summary>
    /// XPI Database object diagnostic function operation definition.
    /// </summary>
    public const string DatabaseOperationCompress = "COMPRESS";

    /// <summary>
    /// XPI Database Compress operation INIT (first iteration) definition.
    /// </summary>
    public const string DatabaseCompressStageInit = "INIT";

    /// <summary>
    /// XPI Database Compress operation END (last iteration) definition.
    /// </summary>
    public const string DatabaseCompressStageTerm = "END";

    /// <summary>
    /// XPI Database Compress operation CONT (middle iteration) definition.
    /// </summary>
    public const string DatabaseCompressStageMore = "CONT";

    /// <summary>
    /// XPI Database Compress operation ALL (all in a single call/first&last iteration) definition.
    /// </summary>
    public const string DatabaseCompressAllInOne = "ALL";

    /// <summary>
    /// XPI Database Compress operation option requesting initialization of the new shadow set BAF.
    /// </summary>
    public const string DatabaseCompressNewBaf = "NEW";

    /// <summary>
    /// XPI Database Compress operation keep_record_numbers flag definition. 
    /// </summary>
    public const string DatabaseCompressKeepRecordNumbers = "KEEP";

    /// <summary>
    /// XPI Database Compress operation handle definition. 
    /// </summary>
    public const string DatabaseCompressHandle = "HANDLE";
    #endregion

    #region Chinese element data

    /// <summary>
    /// XPI Chinese segmentation methods.
    /// </summary>
    public const string ChineseSegmentationNone = "NONE";
    /// <summary>
    /// XPI Chinese segmentation methods.
    /// </summary>
    public const string ChineseSegmentationMaximum = "MAX";
    /// <summary>
    /// XPI Chinese segmentation methods.
    /// </summary>
    public const string ChineseSegmentationWord = "WORD";
    /// <summary>
    /// XPI Chinese segmentation methods.
    /// </summary>
    public const string ChineseSegmentationAll = "ALL";

    #endregion

    #region Field Element Data
    // Field element data //

    /// <summary>
    /// XPI Field properties definition.
    /// </summary>
    public const string FieldProperties = "FIELD";

    /// <summary>
    /// XPI Field name definition.
    /// </summary>
    public const string FieldName = "NAME";

    /// <summary>
    /// XPI Field value definition.
    /// </summary>
    public const string FieldTypeString = "STYPE";

    /// <summary>
    /// XPI Field copyright holder field definition.
    /// </summary>
    public const string FieldCopyrightHolderField = "HOLDER";

    /// <summary>
    /// XPI Field restriction definition.
    /// </summary>
    public const string FieldRestriction = "RESTRICTION";

    /// <summary>
    /// XPI Field load-time ASE directives definition.
    /// </summary>
    public const string FieldLoadAse = "LOAD_ASE";

    /// <summary>
    /// XPI Field index-time ASE directives definition.
    /// </summary>
    public const string FieldIndexAse = "SCAN_ASE";

    /// <summary>
    /// XPI Field original field layout definition.
    /// </summary>
    public const string FieldOriginalLayout = "ORIG";

    /// <summary>
    /// XPI Field unique flag.
    /// </summary>
    public const string FieldUnique = "UNIQUE";

    /// <summary>
    /// XPI Field is record name field flag.
    /// </summary>
    public const string FieldIsRecordNameField = "RID";

    /// <summary>
    /// XPI Field user syntax enabled flag.
    /// </summary>
    public const string FieldUsesPattern = "PATTERN";

    /// <summary>
    /// XPI Field DB reference field flag.
    /// </summary>
    public const string FieldUsesDbReference = "FILEREF";

    /// <summary>
    /// XPI Field is part field flag.
    /// </summary>
    public const string FieldIsPartNameField = "PID";

    /// <summary>
    /// XPI Field is record number field flag.
    /// </summary>
    public const string FieldIsRecordNumberField = "RECNR";

    /// <summary>
    /// XPI Field is part field flag.
    /// </summary>
    public const string FieldIsPartField = "PART";

    /// <summary>
    /// XPI Field number definition.
    /// </summary>
    public const string FieldNumber = "NR";

    /// <summary>
    /// XPI Field type definition.
    /// </summary>    
    public const string FieldType = "TYPE";

    /// <summary>
    /// XPI Field cost definition.
    /// </summary>
    public const string FieldCost = "COST";

    /// <summary>
    /// XPI Field minimum items definition.
    /// </summary>
    public const string FieldMinItems = "MIN";

    /// <summary>
    /// XPI Field maximum items definition.
    /// </summary>
    public const string FieldMaxItems = "MAX";

    /// <summary>
    /// XPI Field index type definition.
    /// </summary>
    public const string FieldIndexType = "INDEX";

    /// <summary>
    /// XPI Field default value flag.
    /// </summary>
    public const string FieldHasDefaultValue = "HAS_DEFAULT";

    /// <summary>
    /// XPI Field default value definition.
    /// </summary>
    public const string FieldDefaultValue = "DEFAULT";

    /// <summary>
    /// XPI Field default function definition.
    /// </summary>
    public const string FieldDefaultFunction = "FUNCTION";

    /// <summary>
    /// XPI Field null default function definition.
    /// </summary>
    public const string FieldDefaultFunctionNone = "NONE";

    /// <summary>
    /// XPI Field user default function definition.
    /// </summary>
    public const string FieldDefaultFunctionUser = "USER";

    /// <summary>
    /// XPI Field current date default function definition.
    /// </summary>
    public const string FieldDefaultFunctionDate = "DATE";

    /// <summary>
    /// XPI Field current time default function definition. 
    /// </summary>
    public const string FieldDefaultFunctionTime = "TIME";

    /// <summary>
    /// XPI Field current date/time default function definition. 
    /// </summary>
    public const string FieldDefaultFunctionTStamp = "TSTAMP";

    /// <summary>
    /// XPI Field-list for single database option.
    /// </summary>
    public const string DatabaseFieldListHeadOnly = "HEADONLY";

    /// <summary>
    /// XPI Database list option to omit contents of the BAF as undocumented in this level of the API.
    /// </summary>
    public const string DatabaseListNoBaf = "NO_BAF";

    /// <summary>
    /// XPI Database list option to omit counting database entries (implies no record count available).
    /// </summary>
    public const string DatabaseListNoCounts = "NO_COUNTS";

    #endregion

    #region Field Group Element Data
    // Field group element data //
    /// <summary>
    /// XPI Field Group properties definition.
    /// </summary>
    public const string FieldGroupProperties = "FIELD_GROUP";

    /// <summary>
    /// XPI Field Group Field definition.
    /// </summary>
    public const string FieldGroupField = "FIELD";

    /// <summary>
    /// XPI Field structural field group definition.
    /// </summary>
    public const string FieldGroupTypeStructural = "STRUCTURAL";

    /// <summary>
    /// XPI Field tuple field group definition.
    /// </summary>
    public const string FieldGroupTypeTuple = "TUPLE";

    #endregion

    #region Forms, Groups, Procedures element data

    //Output Format element data//
    /// <summary>
    /// XPI output format identifier.
    /// </summary>
    public const string OutputFormat = "REPORT";

    /// <summary>
    /// XPI entry form identifier.
    /// </summary>
    public const string EntryForm = "EFORM";

    /// <summary>
    /// XPI search form identifier.
    /// </summary>
    public const string SearchForm = "SFORM";

    /// <summary>
    /// XPI Public Include flag definition.
    /// </summary>
    public const string IncludePublic = "INC_PUBLIC";

    /// <summary>
    /// XPI Group members export definition.
    /// </summary>
    public const string GroupExportMembers = "MEMBERS";

    /// <summary>
    /// XPI Group members definition.
    /// </summary>
    public const string GroupMembers = "MEMBERS";

    /// <summary>
    /// XPI Group member definition.
    /// </summary>
    public const string GroupMember = "MEMBER";

    /// <summary>
    /// XPI Group procedures export definition.
    /// </summary>
    public const string GroupExportProcedures = "PROCEDURES";

    /// <summary>
    /// XPI Group procedures definition.
    /// </summary>
    public const string GroupProcedures = "PROCEDURES";

    /// <summary>
    /// XPI Group procedure definition.
    /// </summary>
    public const string GroupProcedure = "PROCEDURE";

    /// <summary>
    /// XPI User groups definition.
    /// </summary>
    public const string UserGroups = "GROUPS";

    /// <summary>
    /// XPI User group (singular) definition.
    /// </summary>
    public const string GroupName = "GROUP";

    /// <summary>
    /// XPI procedure save action definition.
    /// </summary>
    public const string ProcedureOperationSave = "SAVE";

    /// <summary>
    /// XPI procedure save search set flag.
    /// </summary>
    public const string ProcedureSaveSearchSet = "SEARCH";

    #endregion

    #region query-related element data

    /// <summary>
    /// XPI Query Execute operation definition.
    /// </summary>
    public const string QueryOperationExecute = "QUERY";

    /// <summary>
    /// XPI set checkpoint in query history operation.
    /// </summary>
    public const string QueryOperationSetCheckPoint = "CHECKPOINT";

    /// <summary>
    /// XPI roll back to checkpoint in query history operation.
    /// </summary>
    public const string QueryOperationRollbackToCheckPoint = "ROLLBACK";

    /// <summary>
    /// XPI Query Execute get history detail request.
    /// </summary>
    public const string QueryOperationGetHistoryDetail = "GET_HISTORY";

    /// <summary>
    /// XPI query behavior modifier to repaginate search results.
    /// </summary>
    public const string QueryPropertiesPagedDisplay = "PAGED_DISPLAY";

    /// <summary>
    /// XPI Query dialect tag.
    /// </summary>
    public const string QueryDialect = "DIALECT";

    /// <summary>
    /// XPI Query dialect type tag definition for CCL queries.
    /// </summary>
    public const string QueryDialectCcl = "CCL";

    /// <summary>
    /// XPI Query dialect type tag definition for DAO queries.
    /// </summary>
    public const string QueryDialectDao = "DAO";

    /// <summary>
    /// XPI Query dialect type tag definition for sql syntax queries.
    /// </summary>
    public const string QueryDialectSql = "SQL";

    /// <summary>
    /// XPI Query dialect type tag definition for XPATH syntax queries.
    /// </summary>
    public const string QueryDialectXPath = "XPATH";

    /// <summary>
    /// XPI Query specification definition.
    /// </summary>
    public const string QuerySpecification = "QUERY";

    /// <summary>
    /// XPI Query command type tag definition.
    /// </summary>
    public const string QueryCommandType = "COMMAND";

    /// <summary>
    /// XPI Query history container definition.
    /// </summary>
    public const string QueryHistory = "HISTORY";

    /// <summary>
    /// XPI Query history detail container definition.
    /// </summary>
    public const string QueryHistoryDetail = "DETAIL";

    /// <summary>
    /// XPI Query search number definition.
    /// </summary>
    public const string QuerySearchNumber = "SEARCH";

    /// <summary>
    /// XPI Query Records In Search definition. 
    /// </summary>
    public const string QueryRecordCount = "RECS";

    /// <summary>
    /// XPI Query Hit Count definition. 
    /// </summary>
    public const string QueryHitCount = "HITS";

    // XPI terms wrapper in response
    /// <summary>
    /// XPI Query Terms definition.
    /// </summary>
    public const string QueryTerms = "TERMS";

    // XPI term wrapper in response.
    /// <summary>
    /// XPI Query Term definition.
    /// </summary>
    public const string QueryTerm = "TERM";

    // XPI abort indicator in query result (when true, result set will be less than a full query result).
    /// <summary>
    /// XPI Query Abort indicator.
    /// </summary>
    public const string QueryAbort = "ABORT";

    // XPI procedure tag on query response.
    /// <summary>
    /// XPI Query Procedure indicator.
    /// </summary>
    public const string QueryProcedure = "PROCEDURE";

    // XPI procedure line tag on query response.
    /// <summary>
    /// XPI Query Procedure Line indicator.
    /// </summary>
    public const string QueryProcLine = "L";  //ambiguous with a similar generic element elsewhere

    // XPI THES_TERMS
    /// <summary>
    /// XPI Query Thesaurus Terms definition.
    /// </summary>
    public const string QueryThesTerms = "THES_TERMS";

    // XPI THES_TERM
    /// <summary>
    /// XPI Query Thesaurus Term definition.
    /// </summary>
    public const string QueryThesTerm = "TERM";

    // XPI THES_TERM LEVEL
    /// <summary>
    /// XPI Query Thesaurus Term Level definition.
    /// </summary>
    public const string QueryThesTermLevel = "LEVEL";

    // XPI Primary thesaurus term value
    /// <summary>
    /// XPI Query Thesaurus Term value definition.
    /// </summary>
    public const string QueryThesTermValue = "P";

    // XPI Primary thesaurus term normalized value
    /// <summary>
    /// XPI Query Thesaurus Term normalized value definition.
    /// </summary>
    public const string QueryThesTermValueNorm = "PN";

    // XPI Context (CT) term list
    /// <summary>
    /// XPI Query Thesaurus Context Term (CT) list definition. 
    /// </summary>
    public const string QueryThesTermCtx = "CT";

    // XPI Generalized (BT) term list
    /// <summary>
    /// XPI Query Thesaurus Generalized Term (BT) list definition. 
    /// </summary>
    public const string QueryThesTermBtx = "BT";

    // XPI Specialized (NT) term list
    /// <summary>
    /// XPI Query Thesaurus Specialized Term (NT) list definition. 
    /// </summary>
    public const string QueryThesTermNtx = "NT";

    // XPI Related (RT) term list
    /// <summary>
    /// XPI Query Thesaurus Related Term (RT) list definition. 
    /// </summary>
    public const string QueryThesTermRtx = "RT";

    // XPI Use-For (UF) term list
    /// <summary>
    /// XPI Query Thesaurus Use-For Term (UF) list definition. 
    /// </summary>
    public const string QueryThesTermUfx = "UF";

    // XPI Scope Note(SN) term
    /// <summary>
    /// XPI Query Thesaurus Scope Note (SN) definition. 
    /// </summary>
    public const string QueryThesTermSnx = "COMMENT";

    // XPI Did You Mean definition
    /// <summary>
    /// XPI Query Did You Mean? definition.
    /// </summary>
    public const string QueryDidYouMean = "DYM";

    // XPI thesaurus info wrapper definition
    /// <summary>
    /// XPI Query Thesaurus Information wrapper definition.
    /// </summary>
    public const string QueryThesaurusInfo = "THESAURUS";

    /// <summary>
    /// XPI Query history delta definition.
    /// </summary>
    public const string QueryHistoryDelta = "HISTORY_DELTA";

    #endregion

    #region kernelwindow-related element data
    /// <summary>
    /// XPI Kernelwindow operation definition.
    /// </summary>
    public const string KernelWindowOperationScroll = "SCROLL";
    /// <summary>
    /// XPI Kernelwindow operation type definition.
    /// </summary>
    public const string KernelWindowOperationMap = "MAP";

    /// <summary>
    /// XPI Kernelwindow KW_SCROLL command string definition.
    /// </summary>
    public const string KernelWindowScrollCommand = "COMMAND";

    /// <summary>
    /// XPI Map window for scrolling kernelwindow type definition.
    /// </summary>
    public const string KernelWindowDetail = "WINDOW";

    /// <summary>
    /// XPI Kernelwindow rows definition.
    /// </summary>
    public const string KernelWindowRows = "ROWSZ";

    /// <summary>
    /// XPI Kernelwindow columns definition.
    /// </summary>
    public const string KernelWindowColumns = "COLSZ";

    /// <summary>
    /// XPI Kernelwindow type basic show. 
    /// </summary>
    public const string KernelWindowTypeShow = "SHOW";

    /// <summary>
    /// XPI Kernelwindow type expanded show. 
    /// </summary>
    public const string KernelWindowTypeExpand = "EXPAND";

    /// <summary>
    /// XPI Kernelwindow type display command. 
    /// </summary>
    public const string KernelWindowTypeDisplay = "DISPLAY";

    /// <summary>
    /// XPI Kernelwindow type history command. 
    /// </summary>
    public const string KernelWindowTypeHistory = "HISTORY";

    /// <summary>
    /// XPI Kernelwindow type systeminfo command. 
    /// </summary>
    public const string KernelWindowTypeSystem = "SYSINFO";

    /// <summary>
    /// XPI Kernelwindow type print locale command.
    /// </summary>
    public const string KernelWindowTypePrintLocal = "PRLOC";

    /// <summary>
    /// Window_status scrolled to top.
    /// </summary>
    public const string KernelWindowAtTop = "TOP";

    /// <summary>
    /// Window_status scrolled to bottom.
    /// </summary>
    public const string KernelWindowAtBottom = "BOTTOM";

    /// <summary>
    /// Window_status scrolling.
    /// </summary>
    public const string KernelWindowScrolling = "SCROLLING";

    /// <summary>
    /// Window_status is hit_point.
    /// </summary>
    public const string KernelWindowFocus = "FOCUS";

    /// <summary>
    /// Window_hit_location.
    /// </summary>
    public const string KernelWindowHitPoint = "HIT";

    /// <summary>
    /// Window_hit_location.
    /// </summary>
    public const string KernelWindowHitLine = "LINE";

    /// <summary>
    /// Window_hit_location.
    /// </summary>
    public const string KernelWindowHitStart = "START";

    /// <summary>
    /// Window_hit_location.
    /// </summary>
    public const string KernelWindowHitSize = "LENGTH";

    /// <summary>
    /// XPI NOLF flag for "no line feed".
    /// </summary>
    public const string KernelWindowNoLineFeed = "NOLF";

    #endregion

    #region Display data element data

    /// <summary>
    /// XPI Image or Multimedia data tag.
    /// </summary>
    public const string DataField = "FIELD";

    /// <summary>
    /// XPI Image or Multimedia collection data tag.
    /// </summary>
    public const string DataFields = "FIELDS";

    #endregion

    #region Facet element data

    /// <summary>
    /// XPI Facet specification.
    /// </summary>
    public const string FacetSpec = "FACET_SPEC";

    /// <summary>
    /// XPI Map Command.
    /// </summary>
    public const string FacetCommand = "COMMAND";

    /// <summary>
    /// XPI Map Commands.
    /// </summary>
    public const string FacetCommands = "COMMANDS";

    /// <summary>
    /// XPI Map Search set number.
    /// </summary>
    public const string FacetSearchSet = "SEARCH_SET";

    /// <summary>
    /// XPI Facet Type Class.
    /// </summary>
    public const string FacetTypeClass = "CLASS";

    /// <summary>
    /// XPI Facet Type KVP.
    /// </summary>
    public const string FacetTypeKvp = "KVP";

    /// <summary>
    /// XPI Facet Type Term list.
    /// </summary>
    public const string FacetTypeTermList = "TERMLIST";

    /// <summary>
    /// XPI Facet Type Search.
    /// </summary>
    public const string FacetTypeSearch = "SEARCH";

    /// <summary>
    /// XPI Facet result.
    /// </summary>
    public const string FacetResult = "FACET";

    /// <summary>
    /// XPI Facet inline term location definition.
    /// </summary>
    public const string FacetTermInline = "INLINE";

    /// <summary>
    /// XPI Facet Term Set ID.
    /// </summary>
    public const string FacetTermSetId = "TERMSET_ID";

    /// <summary>
    /// XPI Number of records summarized by the Facet command.
    /// </summary>
    public const string FacetRecordCount = "RECS";

    /// <summary>
    /// XPI Number of records contributing to the a value in the Facet output.
    /// </summary>
    public const string FacetValueCount = "COUNT";

    /// <summary>
    /// XPI Number of records added to an existing value in the Facet output.
    /// </summary>
    public const string FacetUpdateValueCount = "UPDATE_COUNT";

    /// <summary>
    /// XPI Facet return value if the count is zero.
    /// </summary>
    public const string FacetValue = "VALUE";

    // Additional parameters for KVP Facet

    /// <summary>
    /// XPI Facet KVP specification.
    /// </summary>
    public const string FacetKvpSpec = "KVP_SPEC";

    /// <summary>
    /// XPI Facet KVP spec, name field.
    /// </summary>
    public const string FacetKvpNameField = "NAME_FIELD";

    /// <summary>
    /// XPI Facet KVP spec, value field.
    /// </summary>
    public const string FacetKvpValueField = "VALUE_FIELD";

    /// <summary>
    /// XPI Facet KVP reversed selection flag.
    /// </summary>
    public const string FacetGetReversed = "REVERSED";

    /// <summary>
    /// XPI FacetClear baseline count.
    /// </summary>
    public const string FacetOperationClearBaseline = "CLEAR_BASELINE";

    /// <summary>
    /// XPI FacetResult baseline count.
    /// </summary>
    public const string FacetBaselineCount = "BASELINE_RECS";

    /// <summary>
    /// XPI FacetResult set baseline.
    /// </summary>
    public const string FacetSetBaseline = "SET_BASELINE";

    /// <summary>
    /// XPI FacetResult use baseline.
    /// </summary>
    public const string FacetUseBaseline = "USE_BASELINE";

    /// <summary>
    /// XPI FacetResult reset baseline.
    /// </summary>
    public const string FacetResetBaseline = "RESET_BASELINE";

    /// <summary>
    /// XPI FacetResult baseline size.
    /// </summary>
    public const string FacetBaselineSize = "BASELINE_SIZE";

    /// <summary>
    /// XPI Facet Result baseline key.
    /// </summary>
    public const string FacetBaselineKey = "BASELINE_KEY";

    /// <summary>
    /// XPI FacetResult baseline time out.
    /// </summary>
    public const string FacetTimeout = "TIMEOUT";
    #endregion

    #region TERM

    /// <summary>
    /// XPI term sort order (values taken from <see cref="XpiEnum.TermSortOrder" />).
    /// </summary>
    public const string TermSortOrder = "TERM_SORT_ORDER";

    /// <summary>
    /// XPI term sort order by frequency.
    /// </summary>
    public const string TermSortFrequency = "FREQ";

    /// <summary>
    /// XPI term sort order by text value.
    /// </summary>
    public const string TermSortText = "TEXT";

    /// <summary>
    /// XPI term sort direction (values taken from <see cref="XpiEnum.TermSortDirection"/> ).
    /// </summary>
    public const string TermSortDirection = "TERM_SORT_DIRECTION";

    /// <summary>
    /// XPI term sort direction: ascending.
    /// </summary>
    public const string TermSortAscending = "ASCENDING";

    /// <summary>
    /// XPI term sort direction: descending.
    /// </summary>
    public const string TermSortDescending = "DESCENDING";

    /// <summary>
    /// XPI baseline text position (values taken from <see cref="XpiEnum.FacetBaselinePosition"/> ).
    /// </summary>
    public const string TermBaselinePosition = "BASELINE_POSITION";

    /// <summary>
    /// XPI term baseline at end of list.
    /// </summary>
    public const string TermBaselineAtEnd = "ATEND";

    /// <summary>
    /// XPI term baseline inline.
    /// </summary>
    public const string TermBaselineInline = "INLINE";

    /// <summary>
    /// XPI Highlight term-generating field source field.
    /// </summary>
    public const string HighlightSourceField = "SOURCE_FIELD";

    #endregion

    #region RCS element data
    /// <summary>
    /// XPI rcs operation definition.
    /// </summary>
    public const string RcsOperationPaths = "PATHS";

    /// <summary>
    /// XPI rcs CONTROL inspection tag.
    /// </summary>
    public const string RcsEntry = "RCS";

    /// <summary>
    /// XPI rcs LEVEL tag string.
    /// </summary>
    public const string RcsLevel = "LEVEL";

    /// <summary>
    /// XPI rcs privileged level string.
    /// </summary>
    public const string RcsLevelPrivileged = "P";

    /// <summary>
    /// XPI rcs group level string.
    /// </summary>
    public const string RcsLevelGroup = "G";

    /// <summary>
    /// XPI rcs unprivileged level string.
    /// </summary>
    public const string RcsLevelUnprivileged = "N";

    #endregion

    #region Session element data

    /// <summary>
    /// XPI Session login operation definition.
    /// </summary>
    public const string SessionOperationLogin = "LOGIN";

    /// <summary>
    /// XPI Session logout operation definition.
    /// </summary>
    public const string SessionOperationLogout = "LOGOUT";

    /// <summary>
    /// XPI Session ticket request operation definition.
    /// </summary>
    public const string SessionOperationGetTicket = "GET_TICKET";

    /// <summary>
    /// XPI Session ticket expiration operation definition.
    /// </summary>
    public const string SessionOperationDelTicket = "DELETE_TICKET";

    /// <summary>
    /// XPI Session logging retrieval operation definition.
    /// </summary>
    public const string SessionOperationGetLog = "GET_LOG";

    /// <summary>
    /// XPI Session SET_LOGGING request.
    /// </summary>
    public const string SessionOperationSetLogging = "SET_LOGGING";

    /// <summary>
    /// XPI Session SET_LOG_CHECKPOINT request.
    /// </summary>
    public const string SessionOperationSetLogCheckpoint = "SET_LOG_CHECKPOINT";

    /// <summary>
    /// XPI Session LIST_VIEWS request.
    /// </summary>
    public const string SessionOperationListViews = "LIST_VIEWS";

    /// <summary>
    /// XPI Session SERVER_CAPABILITIES.
    /// </summary>
    public const string SessionOperationServerCapabilities = "CAPABILITIES";

    // access and refresh tokens.
    /// <summary>
    /// Create an access token.
    /// </summary>
    public const string SessionOperationCreateToken = "CREATE_TOKEN";

    /// <summary>
    /// Refreshes an expired access token.
    /// </summary>
    public const string SessionOperationRefreshToken = "REFRESH_TOKEN";

    /// <summary>
    /// Removes expired and optionally tagged tokens from server memory.
    /// </summary>
    public const string SessionOperationPurgeTokens = "PURGE_TOKENS";

    /// <summary>
    /// Revokes access and refresh tokens.
    /// </summary>
    public const string SessionOperationRevokeTokens = "REVOKE_TOKENS";

    /// <summary>
    /// Lists information about tokens.
    /// </summary>
    public const string SessionOperationListTokens = "LIST_TOKENS";

    /// <summary>
    /// XPI Session Username definition.
    /// </summary>
    public const string SessionUsername = "USER";

    /// <summary>
    /// XPI Session Password definition.
    /// </summary>
    public const string SessionPassword = "PASS";

    /// <summary>
    /// XPI Session Language definition.
    /// </summary>
    public const string SessionLanguage = "LANG";

    /// <summary>
    /// XPI Session Restart Rule definition.
    /// </summary>
    public const string SessionRestart = "RESTART";

    /// <summary>
    /// XPI rights and capabilities composite.
    /// </summary>
    public const string SessionRights = "RIGHTS";

    /// <summary>
    /// XPI User manager rights.
    /// </summary>
    public const string SessionUserManagerRights = "UM";

    /// <summary>
    /// XPI File manager rights.
    /// </summary>
    public const string SessionFileManagerRights = "FM";

    /// <summary>
    /// XPI System manager rights.
    /// </summary>
    public const string SessionSysManagerRights = "SM";

    /// <summary>
    /// XPI Session CAPABILITIES container.
    /// </summary>
    public const string SessionCapabilities = "CAPS";

    /// <summary>
    /// XPI ENUMRCS value.
    /// </summary>
    public const string SessionEnumerateRcs = "ENUMRCS";

    /// <summary>
    /// XPI UPDRCS value.
    /// </summary>
    public const string SessionUpdateRcs = "UPDRCS";

    /// <summary>
    /// XPI ticket enabled value.
    /// </summary>
    public const string SessionTicketsEnabled = "TICKETS";

    /// <summary>
    /// XPI tokens enabled value.
    /// </summary>
    public const string SessionTokensEnabled = "TOKENS";

    /// <summary>
    /// XPI api key required value.
    /// </summary>
    public const string SessionRequiresApiKey = "REQUIRES_APIKEY";

    /// <summary>
    /// XPI Session default queue definition.
    /// </summary>
    public const string SessionDefaultQueueName = "QUEUE";

    /// <summary>
    /// XPI Session PID definition.
    /// </summary>
    public const string SessionPID = "PID";

    /// <summary>
    /// XPI Session Version definition.
    /// </summary>
    public const string SessionVersion = "VERSION";

    /// <summary>
    /// XPI Session MAJOR VERSION.
    /// </summary>
    public const string SessionVersionMajor = "VERSION_MAJOR";

    /// <summary>
    /// XPI Session MINOR VERSION.
    /// </summary>
    public const string SessionVersionMinor = "VERSION_MINOR";

    /// <summary>
    /// XPI Session V.S.N VERSION.
    /// </summary>
    public const string SessionVersionService = "VERSION_SERVICE";

    /// <summary>
    /// XPI Session Build Number definition.
    /// </summary>
    public const string SessionVersionBuildNumber = "VERSION_SERVICE";

    /// <summary>
    /// XPI Session Patch Number definition.
    /// </summary>
    public const string SessionVersionRevisionNumber = "VERSION_SERVICE";

    // charset is session data, although it typically refers to some
    // "match or fetch this string" request as one of the parameters.
    /// <summary>
    /// XPI Charset definition.
    /// </summary>
    public const string SessionCharacterSet = "CHARSET";

    /// <summary>
    /// XPI Encryption scheme definition.
    /// </summary>
    public const string SessionEncryptionScheme = "ENCRYPTION";

    /// <summary>
    /// XPI Authentication or Authorization ticket.
    /// </summary>
    public const string SessionLoginTicket = "TICKET";

    /// <summary>
    /// Lists available RCS views for the session.
    /// </summary>
    public const string SessionViewDefinition = "VIEW";

    #endregion

    #region System element data

    /// <summary>
    /// XPI System Date Forms operation definition.
    /// </summary>
    public const string SystemOperationDateforms = "DFORMS";

    /// <summary>
    /// XPI System Date Form Info operation definition.
    /// </summary>
    public const string SystemOperationDateformInfo = "DFORMINFO";
    /// <summary>
    /// XPI System Field Types operation definition.
    /// </summary>
    public const string SystemOperationFieldTypes = "FTYPES";

    /// <summary>
    /// XPI System Validate Restriction operation definition.
    /// </summary>
    public const string SystemOperationValidateRestriction = "CHK_REST";

    /// <summary>
    /// XPI System Licenses operation definition.
    /// </summary>
    public const string SystemOperationLicenses = "LICENSES";

    /// <summary>
    /// XPI System Date Form data definition.
    /// </summary>
    public const string SystemDateform = "DFORM";

    /// <summary>
    /// XPI System Field type data definition.
    /// </summary>
    public const string SystemFieldType = "FTYPE";

    /// <summary>
    /// XPI System Validate Pattern data definition.
    /// </summary>
    public const string SystemValidatePattern = "PATTERN";

    /// <summary>
    /// XPI System Validate File Ref data definition.
    /// </summary>
    public const string SystemValidateFileRef = "FILEREF";

    /// <summary>
    /// XPI System Validate Restriction data definition.
    /// </summary>
    public const string SystemValidateRestriction = "RESTRICTION";

    /// <summary>
    /// XPI System Date Form Number data definition.
    /// </summary>
    public const string SystemDateFormNumber = "DFORM_NUM";

    /// <summary>
    /// XPI System Date Form Seperators data definition.
    /// </summary>
    public const string SystemDateFormSeparators = "DFORM_SEP";

    /// <summary>
    /// XPI System Months data definition.
    /// </summary>
    public const string SystemMonthSymbols = "MONTHS";

    /// <summary>
    /// XPI System License data definition.
    /// </summary>
    public const string SystemLicense = "LICENSE";

    /// <summary>
    /// XPI System License Product Type data definition.
    /// </summary>
    public const string SystemLicenseProduct = "PRODUCT";

    #endregion

    #region TERM element data

    /// <summary>
    /// XPI Set Create operation definition.
    /// </summary>
    public const string TermOperationCreate = "CREATE";

    /// <summary>
    /// XPI Set GET operation definition.
    /// </summary>
    public const string TermOperationGet = "GET";

    /// <summary>
    /// XPI Set Delete operation definition.
    /// </summary>
    public const string TermOperationDelete = "DELETE";

    /// <summary>
    /// XPI Set ID definition.
    /// </summary>
    public const string TermSetId = "TERMSET_ID";

    /// <summary>
    /// XPI Term tag.
    /// </summary>
    public const string TermSetTerm = "TERMSET_TERM";

    /// <summary>
    /// XPI Term record container tag.
    /// </summary>
    public const string TermSet = "TERMSET";

    /// <summary>
    /// XPI number of records tag.
    /// </summary>
    public const string TermRecordCount = "RECS";

    /// <summary>
    /// XPI Set timeout definition.
    /// </summary>
    public const string TermSetTimeout = "TIMEOUT";

    #endregion

    #region USER element data
    /// <summary>
    /// XPI API key indentifier string.
    /// </summary>
    public const string ApiKey = "APIKEY";

    /// <summary>
    /// XPI token indentifier string.
    /// </summary>
    public const string Token = "TOKEN";

    /// <summary>
    /// XPI Tokens are listed inside this tag.
    /// </summary>
    public const string Tokens = "TOKENS";

    /// <summary>
    /// XPI tag for an arbitrary program provided token designation or name.
    /// </summary>
    public const string TokenTag = "TAG";

    /// <summary>
    /// XPI tag for the creation time of the token.
    /// </summary>
    public const string TokenCreateAt = "CREATED_AT";

    /// <summary>
    /// XPI token_access identifier string.
    /// </summary>
    public const string TokenAccess = "TOKEN_ACCESS";

    /// <summary>
    /// XPI token_refresh identifier string.
    /// </summary>
    public const string TokenRefresh = "TOKEN_REFRESH";

    /// <summary>
    /// XPI Number of seconds before the refresh_token expires.
    /// </summary>
    public const string ExpiresIn = "EXPIRES_IN";

    /// <summary>
    /// XPI Local time on the server when a refresh token will expire.
    /// </summary>
    public const string ExpiresAt = "EXPIRES_AT";

    /// <summary>
    /// XPI Flag indicating whether a token has expired.
    /// </summary>
    public const string IsExpired = "IS_EXPIRED";

    /// <summary>
    /// XPI tag showing count of tokens removed or revoked.
    /// </summary>
    public const string TokenCount = "COUNT";

    // user subcommands and other sundry names.

    /// <summary>
    /// XPI User is requesting user data from self.
    /// </summary>
    public const string UserListSelf = "SELF";

    /// <summary>
    /// XPI User is a user manager user.
    /// </summary>
    public const string UserManager = "UM";

    /// <summary>
    /// XPI User is a file manager.
    /// </summary>
    public const string FileManager = "FM";

    /// <summary>
    /// XPI User is a user or file manager.
    /// </summary>
    public const string AnyManager = "ANY";

    /// <summary>
    /// XPI Real name property of the user data.
    /// </summary>
    public const string UserListPersonalName = "REAL";

    /// <summary>
    /// XPI Manager rights info for the user.
    /// </summary>
    public const string UserListManagerRights = "MGR";

    /// <summary>
    /// XPI reset user password.
    /// </summary>
    public const string UserOperationResetPassword = "RESET";

    /// <summary>
    /// XPI change user password.
    /// </summary>
    public const string UserOperationChangePassword = "CHANGEPW";

    /// <summary>
    /// XPI previous user password.  Used only with change-password operation by anyone but user manager.
    /// </summary>
    public const string UserOldPassword = "OLDPASS";

    /// <summary>
    /// XPI new user password.  Used with both reset and change-password operations.
    /// </summary>
    public const string UserNewPassword = "NEWPASS";

    /// <summary>
    /// XPI real name data for userlist.
    /// </summary>
    public const string UserRealName = "REAL";

    /// <summary>
    /// XPI company name tag for user detail.
    /// </summary>
    public const string UserCompanyName = "COMPANY";

    /// <summary>
    /// XPI first address line field name.
    /// </summary>
    public const string UserAddressOne = "ADDRESS_1";

    /// <summary>
    /// XPI second address line field name.
    /// </summary>
    public const string UserAddressTwo = "ADDRESS_2";

    /// <summary>
    /// XPI phone number field name.
    /// </summary>
    public const string UserPhoneNumber = "PHONE";

    /// <summary>
    /// XPI the three-character date form separators used in date strings.
    /// </summary>
    public const string UserDateformSeparators = "DFORM_SEPS";

    /// <summary>
    /// XPI the userlist element tag for the user's init procedure name.
    /// </summary>
    public const string UserStartRecord = "START_PROC";

    /// <summary>
    /// XPI the element tag for user date form name.
    /// </summary>
    public const string UserDateform = "DFORM";

    /// <summary>
    /// XPI the user's start type procedure name.
    /// </summary>
    public const string UserStartType = "START_TYPE";

    /// <summary>
    /// XPI the user's user manager capability flag.
    /// </summary>
    public const string UserUMRights = "UM";

    /// <summary>
    /// XPI the user's file manager capability flag.
    /// </summary>
    public const string UserFMRights = "FM";

    /// <summary>
    /// XPI the user's bypass login flag.
    /// </summary>
    public const string UserBypassLogin = "BYPASS";
    #endregion

    #region TASK element data

    /// <summary>
    /// XPI Database INDEX operation definition.
    /// </summary>
    public const string TaskOperationIndex = "INDEX";

    /// <summary>
    /// XPI Database LOAD operation definition.
    /// </summary>
    public const string TaskOperationLoad = "LOAD";

    /// <summary>
    /// XPI Database LOADIX operation definition.
    /// </summary>
    public const string TaskOperationLoadIndex = "LOADIX";

    /// <summary>
    /// XPI Database INDEX and LOAD form name operation option definition.
    /// </summary>
    public const string TaskTformName = "TFORM";

    /// <summary>
    /// XPI Database LOAD REINDEX operation option definition.
    /// </summary>
    public const string TaskReindex = "REINDEX";

    /// <summary>
    /// XPI Database INDEX Batch Indexing operation option definition.
    /// </summary>
    public const string TaskBatchIndex = "BATCH";
    #endregion

    #region notification element data

    /// <summary>
    /// XPI Comforter request interval.
    /// </summary>
    public const string ComforterInterval = "INTERVAL";

    /// <summary>
    /// XPI Comforter type start.
    /// </summary>
    public const string ComforterOperationStart = "START";
    /// <summary>
    /// XPI Comforter type stop.
    /// </summary>
    public const string ComforterOperationStop = "STOP";
    /// <summary>
    /// XPI Comforter type search.
    /// </summary>
    public const string ComforterTypeSearch = "SEARCH";
    /// <summary>
    /// XPI Comforter type sort.
    /// </summary>
    public const string ComforterTypeSort = "SORT";
    /// <summary>
    /// XPI Comforter type graph.
    /// </summary>
    public const string ComforterTypeGraph = "GRAPH";

    /// <summary>
    /// XPI Notify continue request.
    /// </summary>
    public const string NotificationResponseContinue = "CONTINUE";
    /// <summary>
    /// XPI Notify continue break.
    /// </summary>
    public const string NotificationResponseBreak = "BREAK";
    /// <summary>
    /// XPI Notify Part Id.
    /// </summary>
    public const string NotificationPartId = "PART_ID";
    /// <summary>
    /// XPI Notify Part Name.
    /// </summary>
    public const string NotificationPartName = "PART_NAME";
    /// <summary>
    /// XPI Notify type Search Comforter.
    /// </summary>
    public const string NotificationTypeSearchComforter = "SEARCH_COMFORTER";
    /// <summary>
    /// XPI Notify type Sort Comforter.
    /// </summary>
    public const string NotificationTypeSortComforter = "SORT_COMFORTER";
    /// <summary>
    /// XPI Notify type Get Field Data.
    /// </summary>
    public const string NotificationTypeGetFieldData = "GET_FIELD_DATA";
    /// <summary>
    /// XPI Notify type Graph Comforter.
    /// </summary>
    public const string NotificationTypeGraphComforter = "GRAPH_COMFORTER";

    #endregion

    #region Hit-related element data

    // XPI Hit data tag definitions
    // Hit tags//
    /// <summary>
    /// XPI Hit location information.
    /// </summary>
    public const string HitLocation = "HIT_LOCATION";
    /// <summary>
    /// XPI Hit offset information.
    /// </summary>
    public const string HitOffset = "OFFSET";
    /// <summary>
    /// XPI Hit length information.
    /// </summary>
    public const string HitLength = "LENGTH";
    /// <summary>
    /// XPI Search number.
    /// </summary>
    public const string HitSearchSet = "SEARCH_SET";
    /// <summary>
    /// XPI RIS (record in search) position.
    /// </summary>
    public const string HitRecordInSearch = "RIS";
    /// <summary>
    /// XPI Part number.
    /// </summary>
    public const string HitPartId = "PART";
    /// <summary>
    /// XPI flag to return the textual representation of the individual hits.
    /// </summary>
    public const string IncludeHitWords = "WORDS";
    /// <summary>
    /// XPI Hit word.
    /// </summary>
    public const string HitWord = "HIT_WORD";

    #endregion

    #region fetch-related element data
    // Fetch tags//
    /// <summary>
    /// XPI Fetch domain data.
    /// </summary>
    public const string FetchDomain = "DOMAIN";
    /// <summary>
    /// XPI Fetch query data.
    /// </summary>
    public const string FetchDomainQuery = "QUERY";
    /// <summary>
    /// XPI Fetch Records data.
    /// </summary>
    public const string FetchDomainRecords = "RECORDS";
    /// <summary>
    /// XPI Search-based Fetch.
    /// </summary>
    public const string FetchDomainRecordsSearch = "SEARCH";
    /// <summary>
    /// XPI Sorted Fetch data.
    /// </summary>
    public const string FetchDomainSort = "SORT";
    /// <summary>
    /// XPI Sorted Fetch - search-order.
    /// </summary>
    public const string FetchDomainSortRank = "RANK";
    /// <summary>
    /// XPI Sorted Fetch - key-order.
    /// </summary>
    public const string FetchDomainSortKeys = "KEY";
    /// <summary>
    /// XPI Multiple sort domains merge option.
    /// </summary>
    public const string FetchDomainSortMerge = "MERGE";
    /// <summary>
    /// XPI Fetch Maximum records per set data.
    /// </summary>
    public const string FetchDomainMax = "MAX";
    /// <summary>
    /// XPI FetchMap data.
    /// </summary>
    public const string FetchDomainMap = "MAP";

    /// <summary>
    /// XPI Fetch model data.
    /// </summary>
    public const string FetchModel = "MODEL";
    /// <summary>
    /// XPI Fetched data header field option.
    /// </summary>
    public const string FetchModelHead = "HEAD";
    /// <summary>
    /// XPI Fetched data parts tag.
    /// </summary>
    public const string FetchModelParts = "PARTS";
    /// <summary>
    /// XPI FetchModel Fields tag.
    /// </summary>
    public const string FetchModelFields = "FIELDS";
    /// <summary>
    /// XPI FetchModel Field tag.
    /// </summary>
    public const string FetchModelField = "FIELD";
    /// <summary>
    /// XPI FetchModel Subfields tag.
    /// </summary>
    public const string FetchModelSubfields = "SUBFIELDS";
    /// <summary>
    /// XPI FetchModel Paragraphs option.
    /// </summary>
    public const string FetchModelParagraphs = "PARAGRAPHS";
    /// <summary>
    /// XPI FetchModel Sentences option.
    /// </summary>
    public const string FetchModelSentences = "SENTENCES";
    /// <summary>
    /// XPI FetchModel Typing Option tag.
    /// </summary>
    public const string FetchModelTypes = "TYPES";
    /// <summary>
    /// XPI FetchModel Focus Option Tag.
    /// </summary>
    public const string FetchModelFocus = "FOCUS";
    /// <summary>
    /// XPI FetchModel Extract Option Tag.
    /// </summary>
    public const string FetchModelExtract = "EXTRACT";
    /// <summary>
    /// XPI FetchModel Override Default Filter Initialization.
    /// </summary>
    public const string FetchModelFetchOption = "FETCH";

    /// <summary>
    /// XPI Fetched Data format tag.
    /// </summary>
    public const string FetchFormat = "FORMAT";
    /// <summary>
    /// XPI Fetched Data delimiter tag.
    /// </summary>
    public const string FetchFormatDelimiter = "DELIMITER";
    /// <summary>
    /// XPI FetchFormat type Raw data.
    /// </summary>
    public const string FetchFormatTypeRaw = "RAW";
    /// <summary>
    /// XPI FetchFormat type Element.
    /// </summary>
    public const string FetchFormatTypeElement = "ELEMENT";
    /// <summary>
    /// XPI FetchFormat type Tform.
    /// </summary>
    public const string FetchFormatTypeTform = "TFORM";
    /// <summary>
    /// XPI FetchFormat type Schema.
    /// </summary>
    public const string FetchFormatTypeSchema = "SCHEMA";
    /// <summary>
    /// XPI FetchFormat delimiter type of 'ELEMENT'.
    /// </summary>
    public const string FetchFormatDelimiterElement = "ELEMENT";
    /// <summary>
    /// XPI FetchFormat include hits.
    /// </summary>
    public const string FetchFormatIncludeHits = "HITS";

    /// <summary>
    /// XPI Fetched records summary tag.
    /// </summary>
    public const string FetchSummary = "SUMMARY";

    /// <summary>
    /// XPI Fetch size guideline tag.
    /// </summary>
    public const string FetchSizeGuideline = "SIZE";

    /// <summary>
    /// XPI Fetched Field or Text request tag.
    /// </summary>
    public const string FetchGetValue = "GET_VALUE";

    /// <summary>
    /// XPI Fetched Html data definition.
    /// </summary>
    public const string FetchHtml = "HTML";

    /// <summary>
    /// XPI Fetched MHTml data definition.
    /// </summary>
    public const string FetchMimeHtml = "MHTML";

    /// <summary>
    /// XPI Fetched TRIPxml export data definition. 
    /// </summary>
    public const string FetchTripXmlExport = "TRIPXML_EXPORT";

    /// <summary>
    /// XPI flag for fetch response data in reverse order.
    /// </summary>
    public const string FetchReversed = "REVERSED";

    /// <summary>
    /// XPI Fetch write result to file option.
    /// </summary>
    public const string FetchFilenameField = "FILENAME_FIELD";

    /// <summary>
    /// XPI Fetch force STREAM rendition.
    /// </summary>
    public const string FetchStream = "STREAM";

    /// <summary>
    /// XPI Fetch return element string data in STRING_STREAM rendition.
    /// </summary>
    public const string FetchStringStream = "STRING_STREAM";

    // XPI FetchModel merge options.
    /// <summary>
    /// XPI FetchModel merge focus option.
    /// </summary>
    public const string FetchModelFocusMergeParts = "FOCUS_MERGE_PARTS";
    /// <summary>
    /// XPI FetchModel merge extract option.
    /// </summary>
    public const string FetchModelExtractMergeParts = "EXTRACT_MERGE_PARTS";

    /// <summary>
    /// XPI Fetch element formatted data definition.
    /// </summary>
    public const string FetchFormattedValue = "FORMATTED_VALUE";

    /// <summary>
    /// XPI TRIPxml format tag.
    /// </summary>
    public const string TripXml = "TRIPXML";

    /// <summary>
    /// XPI TRIPxml IO data tag.
    /// </summary>
    public const string TripXmlIo = "IO";
    /// <summary>
    /// XPI TRIPxml inline IO format option.
    /// </summary>
    public const string TripXmlInlineIo = "INLINE";
    /// <summary>
    /// XPI TRIPxml file export IO format option.
    /// </summary>
    public const string TripXmlFileIo = "FILE";
    /// <summary>
    /// XPI TRIPxml store export IO format option.
    /// </summary>
    public const string TripXmlStreamIo = "STREAM";
    /// <summary>
    /// XPI TRIPxml store reference URL data tag.
    /// </summary>
    public const string TripXmlStreamUrl = "URL";

    /// <summary>
    /// XPI TRIPxml filename to export data tag.
    /// </summary>
    public const string TripXmlFileName = "FILENAME";

    /// <summary>
    /// XPI FetchResult filename field data tag.
    /// </summary>
    public const string TripXmlFileNameField = "FILENAME_FIELD";

    /// <summary>
    /// XPI TRIPxml Direct XML text data tag.
    /// </summary>
    public const string TripXmlFileData = "FILEDATA";

    /// <summary>
    /// XPI TRIPxml Store Blob data tag.
    /// </summary>
    public const string TripXmlStoreBlob = "STOREBLOB";

    /// <summary>
    /// XPI TRIPxml isxml data tag.  
    /// </summary>
    public const string TripXmlIsXml = "ISXML";

    /// <summary>
    /// XPI TRIPxml validation data tag.
    /// </summary>
    public const string TripXmlValidate = "VALIDATE";

    /// <summary>
    /// XPI TRIPxml url_alias data tag.
    /// </summary>
    public const string TripXmlUrlAlias = "URL_ALIAS";

    /// <summary>
    /// XPI TRIPxml url_base data tag.
    /// </summary>
    public const string TripXmlUrlBase = "URL_BASE";

    /// <summary>
    /// XPI TRIPxml hilite flag requesting embedded highlight markup.
    /// </summary>
    public const string TripXmlHitMarkup = "HITS";

    /// <summary>
    /// XPI TRIPxml hit fragment specification tag.
    /// </summary>
    public const string TripXmlFragmentSpec = "FRAGMENT_SPEC";

    /// <summary>
    /// XPI TRIPxml search_set tag.
    /// </summary>
    public const string TripXmlSearchSet = "SEARCH_SET";

    /// <summary>
    /// XPI TRIPxml format tag.
    /// </summary>
    public const string TripXmlFormat = "FORMAT";

    /// <summary>
    /// Values for the element named by TripXmlFormat, which pick the form the TRIPxml data comes
    /// back in. "XML" is the same string as DatabaseIsXML, so only the enclosing element tells the
    /// two apart. Both constants cannot be case labels in one switch, because C# rejects two case
    /// labels with the same constant value.
    /// </summary>
    public const string TripXmlFormatXml = "XML";

    /// <summary>
    /// The JSON choice for TripXmlFormat. No other constant in this class has this string, so
    /// matching on it alone is unambiguous.
    /// </summary>
    public const string TripXmlFormatJson = "JSON";

    /// <summary>
    /// The binary choice for TripXmlFormat. It is the third of the three format values declared
    /// together here. A reader that switches on the format should handle all three.
    /// </summary>
    public const string TripXmlFormatBinary = "BINARY";

    /// <summary>
    /// XPI Fetch Query Summary tag.
    /// </summary>
    public const string FetchQuerySummary = "SUMMARY";

    /// <summary>
    /// XPI Fetch Query Summary Records tag.
    /// </summary>
    public const string FetchQuerySummaryRecords = "RECS";

    /// <summary>
    /// XPI Fetch Query Summary Hits tag.
    /// </summary>
    public const string FetchQuerySummaryHits = "HITS";

    /// <summary>
    /// XPI Fetch Query Did You Mean? spelling tag.
    /// </summary>
    public const string FetchQueryDidYouMean = "DYM";

    /// <summary>
    /// XPI Fetch Response data with format FT_TFORM tag.
    /// </summary>
    public const string FetchResponseTform = "TFORM";

    /// <summary>
    /// XPI Fetch Response data with format FT_RECORD tag.
    /// </summary>
    public const string FetchResponseRecord = "RECORD";

    /// <summary>
    /// XPI Fetch Response data with format FT_PART tag.
    /// </summary>
    public const string FetchResponsePart = "PART";

    /// <summary>
    /// XPI Fetch Response data with format FT_FIELD tag.
    /// </summary>
    public const string FetchResponseField = "FIELD";

    /// <summary>
    /// XPI Fetch Response data with format FT_SUBFIELD tag.
    /// </summary>
    public const string FetchResponseSubfield = "SUB";

    /// <summary>
    /// XPI Fetch Response data with format paragraph.
    /// </summary>
    public const string FetchResponseParagraph = "P";

    /// <summary>
    /// XPI Fetch Response data with format sentence.
    /// </summary>
    public const string FetchResponseSentence = "S";

    /// <summary>
    /// XPI Fetch Response data with special BLOB rendition.
    /// </summary>
    public const string FetchResponseBlob = "BLOB";

    /// <summary>
    /// XPI Fetch hit element tag. 
    /// </summary>
    public const string FetchResponseHit = "HIT";

    /// <summary>
    /// XPI Fetch Response rendition attribute tag: string, blob.
    /// </summary>
    public const string FetchResponseRendition = "RENDITION";

    /// <summary>
    /// XPI Fetch Response timestamp tag.
    /// </summary>
    public const string FetchResponseTimeStamp = "TSTAMP";

    /// <summary>
    /// XPI Fetch Response Class Names tag.
    /// </summary>
    public const string FetchResponseClassNames = "INT___CLASS_NAMES";

    /// <summary>
    /// XPI Fetch Response actualvalue size.
    /// For strings, this is in characters.
    /// For other types it is bytes.
    /// </summary>
    public const string FetchResponseValueSize = "SIZE";

    /// <summary>
    /// XPI not-found indicator
    /// Record was deleted.
    /// </summary>
    public const string FetchResponseDeleted = "DELETED";

    /// <summary>
    /// XPI timeout data truncation warning.
    /// The comforter timed out and values might not include all of the database..
    /// </summary>
    public const string FetchResponsePartial = "PARTIAL";
    #endregion

    #region UPDATE element data

    //EXPORT defined in Server Control...

    /// <summary>
    /// XPI operation option for sync (Annotation normalization).
    /// </summary>
    public const string UpdateOperationSynchronize = "SYNC";

    /// <summary>
    /// XPI interlock value to anticipate destructive actions by a user.
    /// </summary>
    public const string UpdateOperationLock = "LOCK";

    /// <summary>
    /// XPI direct check on whether a destructive action is possible from a given session.
    /// </summary>
    public const string UpdateOperationUnlock = "UNLOCK";

    /// <summary>
    /// XPI update with Search Set field subelement. 
    /// </summary>
    public const string UpdateSynchSet = "SEARCH_SET";

    /// <summary>
    /// XPI update domain element. 
    /// </summary>
    public const string UpdateDomain = "DOMAIN";

    /// <summary>
    /// XPI update domain records field subelement. 
    /// </summary>
    public const string UpdateDomainRecords = "RECORDS";

    /// <summary>
    /// XPI update domain query  subelement. 
    /// </summary>
    public const string UpdateDomainQuery = "QUERY";

    /// <summary>
    /// XPI domain query dialect  subelement. 
    /// </summary>
    public const string UpdateDomainQueryDialect = "DIALECT";

    /// <summary>
    /// XPI update values element. 
    /// </summary>
    public const string UpdateValues = "VALUES";

    /// <summary>
    /// XPI update values field subelement. 
    /// </summary>
    public const string UpdateValuesField = "FIELD";

    /// <summary>
    /// XPI update values part subelement. 
    /// </summary>
    public const string UpdateValuesPart = "PART";

    /// <summary>
    /// XPI update values subfield subelement. 
    /// </summary>
    public const string UpdateValuesSubfield = "SUB";

    /// <summary>
    /// XPI update values paragraph subelement. 
    /// </summary>
    public const string UpdateValuesParagraph = "P";

    /// <summary>
    /// XPI update values sentence subelement. 
    /// </summary>
    public const string UpdateValuesSentence = "S";

    /// <summary>
    /// XPI Update Extract Strings target field.
    /// </summary>
    public const string UpdateStringFieldExtractionTarget = "TARGET";

    /// <summary>
    /// XPI Update Extract Metadata property name target field.
    /// </summary>
    public const string UpdatePropertyNameExtractionTarget = "PROPERTY_NAME_TARGET";

    /// <summary>
    /// XPI Update Extract Metadata property value target field.
    /// </summary>
    public const string UpdatePropertyValueExtractionTarget = "PROPERTY_VALUE_TARGET";

    /// <summary>
    /// XPI Update Extract Strings Extract_info output from kernel text analysis.
    /// </summary>
    public const string UpdateTextExtractInfo = "EXTRACT_INFO";

    /// <summary>
    /// XPI Update Extract Application Service Engine results.
    /// </summary>
    public const string UpdateAseList = "ASE_LIST";

    /// <summary>
    /// XPI Update Extract Semantic Network results for a single <see cref="UpdateAseList" />.
    /// </summary>
    public const string UpdateAse = "ASE";

    /// <summary>
    /// XPI Update Extract index level of results.
    /// </summary>
    public const string UpdateIndex = "INDEX";

    /// <summary>
    /// XPI Update NLP Engine Extract Request. 
    /// </summary>
    public const string UpdateNlpInfo = "NLP_INFO";
    #endregion

    #region INSERT element data

    /// <summary>
    /// XPI Insert target data.
    /// </summary>
    public const string InsertTarget = "TARGET";

    /// <summary>
    /// XPI Insert record data.
    /// </summary>
    public const string InsertRecord = "RECORD";

    /// <summary>
    /// XPI Insert record copy_base option.
    /// </summary>
    public const string InsertRecordCopyBase = "COPY";

    /// <summary>
    /// XPI Insert record field data.
    /// </summary>
    public const string InsertRecordField = "FIELD"; //same as Update Values/Field above.

    /// <summary>
    /// XPI Insert record part data.
    /// </summary>
    public const string InsertRecordPart = "PART"; //same as Update Values/Part above

    /// <summary>
    /// XPI Insert record paragraph data.
    /// </summary>
    public const string InsertRecordParagraph = "P"; //same as Update Values/Paragraph

    /// <summary>
    /// XPI Insert record sentence data.
    /// </summary>
    public const string InsertRecordSentence = "S"; //same as Update Values/Sentence

    /// <summary>
    /// XPI Insert record subfield data.
    /// </summary>
    public const string InsertRecordSubfield = "SUB"; //same as Update Values/Subfield

    /// <summary>
    /// XPI Insert Extract Strings target field.
    /// </summary>
    public const string InsertStringFieldExtractionTarget = "TARGET";

    /// <summary>
    /// XPI Insert Extract Metadata property name target field.
    /// </summary>
    public const string InsertPropertyNameExtractionTarget = "PROPERTY_NAME_TARGET";

    /// <summary>
    /// XPI Insert Extract Metadata property value target field.
    /// </summary>
    public const string InsertPropertyValueExtractionTarget = "PROPERTY_VALUE_TARGET";

    /// <summary>
    /// XPI Insert Extract Strings Extract info output from kernel text analysis.
    /// </summary>
    public const string InsertTextExtractInfo = "EXTRACT_INFO";

    /// <summary>
    /// XPI Insert Extract Application Service Engine results.
    /// </summary>
    public const string InsertAseList = "ASE_LIST";

    /// <summary>
    /// XPI Insert Extract Semantic Network results for a single <see cref="InsertAseList" />.
    /// </summary>
    public const string InsertAse = "ASE";

    /// <summary>
    /// XPI Insert Extract index level of results.
    /// </summary>
    public const string InsertIndex = "INDEX";

    /// <summary>
    /// XPI Insert NLP Engine Extract Request.
    /// </summary>
    public const string InsertNlpInfo = "NLP_INFO";


    #endregion

    #region COPY element data

    /// <summary>
    /// XPI Copy target database.
    /// </summary>
    public const string CopyTarget = "TARGET";

    // Copy uses Insert's Record element as a source spec.
    /// <summary>
    /// XPI Copy Source record.
    /// </summary>
    public const string CopySource = "SOURCE";

    #endregion

    #region Extract Info element data

    /// <summary>
    /// XPI blob processing cache object name.
    /// </summary>
    public const string CacheId = "CACHE_ID";

    /// <summary>
    /// XPI text field for extracted content.
    /// </summary>
    public const string ExtractTextField = "EXTRACT_TEXT_FIELD";
    /// <summary>
    /// XPI field for inclusion of a BLOB field in the cache.
    /// </summary>
    public const string ExtractBinaryCopyField = "BINARY_COPY_FIELD";
    /// <summary>
    /// XPI field for extracted metadata name storage.
    /// </summary>
    public const string ExtractPropertyNameField = "PROPERTY_NAME_FIELD";
    /// <summary>
    /// XPI field for extracted metadata value storage.
    /// </summary>
    public const string ExtractPropertyValueField = "PROPERTY_VALUE_FIELD";
    /// <summary>
    /// XPI override use of extract data from long-term storage value.
    /// </summary>
    public const string ExtractFromStored = "EXTRACT_FROM_STORED";

    #endregion

    #region NLP Extract info element data

    /// <summary>
    /// XPI adapter name parameter.
    /// </summary>
    public const string NlpAdapterName = "ADAPTER";

    /// <summary>
    /// XPI fallback when no adapter is specified.
    /// </summary>
    public const string NlpAdapterFallback = "FALLBACK";

    /// <summary>
    /// XPI language option.
    /// </summary>
    public const string NlpInputLanguage = "LANG";

    /// <summary>
    /// XPI Input element for input field specification.
    /// </summary>
    public const string NlpInputFields = "INPUT";

    /// <summary>
    /// XPI single input field.
    /// </summary>
    public const string NlpInputField = "FIELD";

    /// <summary>
    /// XPI metadata extraction specification.
    /// </summary>
    public const string NlpMetadataSpec = "METADATA_SPEC";

    /// <summary>
    /// XPI keyword extraction specification.
    /// </summary>
    public const string NlpKeywordSpec = "KEYWORD_SPEC";

    /// <summary>
    /// XPI mapping fields from one database or fieldset to another.
    /// </summary>
    public const string NlpInfoFieldMapping = "FIELDS";

    /// <summary>
    /// XPI mapping tuples from one database or fieldset to another.
    /// </summary>
    public const string NlpInfoTupleMapping = "TUPLES";

    /// <summary>
    /// XPI category mapping from a category name to a database field.
    /// </summary>
    public const string NlpCategoryMap = "CAT_MAP";

    /// <summary>
    /// XPI category name for mapping.
    /// </summary>
    public const string NlpCategoryName = "CAT_NAME";

    /// <summary>
    /// XPI name of field for category name.
    /// </summary>
    public const string NlpCategoryField = "CAT_FIELD";

    /// <summary>
    /// XPI name of field for category name.
    /// </summary>
    public const string NlpNameField = "NAME_FIELD";

    /// <summary>
    /// XPI value of field for category name.
    /// </summary>
    public const string NlpValueField = "VALUE_FIELD";

    /// <summary>
    /// XPI callback request option.
    /// </summary>
    public const string ValueCallback = "CALLBACK";

    #endregion

    #region DML Summary element data

    /// <summary>
    /// XPI DML SUMMARY subelement.
    /// </summary>
    public const string DmlSummary = "SUMMARY";

    /// <summary>
    /// XPI DML SUMMARY number of records tag.
    /// </summary>
    public const string DmlSummaryRecords = "RECS";

    #endregion

    #region Subsystem element data

    /// <summary>
    /// XPI SUBSYSTEM type flag.
    /// </summary>
    public const string SubsystemObjectType = "Z";

    /// <summary>
    /// XPI MODEL type flag (used in Subsystem now).
    /// </summary>
    public const string ContainerObjectType = "Y";

    /// <summary>
    /// XPI CLASS object type flag.
    /// </summary>
    public const string ClassObjectType = "V";

    /// <summary>
    /// XPI SUBSYSTEM requires finalization flag.
    /// </summary>
    public const string SubsystemRequiresFinalization = "FINALIZE";

    /// <summary>
    /// XPI SUBSYSTEM supports hierarchical containers flag.
    /// </summary>
    public const string SubsystemSupportsHierarchy = "HIERARCHY";

    /// <summary>
    /// XPI SUBSYSTEM algorithm identifier.
    /// </summary>
    public const string SubsystemName = "ALGORITHM";

    /// <summary>
    /// XPI CONTAINER added.
    /// </summary>
    public const string ContainerOperationTrain = "TRAIN";

    /// <summary>
    /// XPI CONTAINER GETINFO.
    /// </summary>
    public const string ContainerOperationGetInfo = "GETINFO";

    /// <summary>
    /// XPI CONTAINER UNTRAIN.
    /// </summary>
    public const string ContainerOperationUntrain = "UNTRAIN";

    /// <summary>
    /// XPI CONTAINER FINALIZE.
    /// </summary>
    public const string ContainerOperationFinalize = "FINALIZE";

    /// <summary>
    /// XPI Container infer tag.
    /// </summary>
    public const string ContainerOperationInfer = "INFER";

    /// <summary>
    /// XPI CONTAINER classify by field in given database.
    /// </summary>
    public const string ContainerOperationClassify = "CLASSIFY";

    /// <summary>
    /// XPI CONTAINER GETCLASSES. 
    /// </summary>
    public const string ContainerOperationGetClasses = "GETCLASSES";

    /// <summary>
    /// XPI CONTAINER container sub info. 
    /// </summary>
    public const string ContainerInfo = "INFO";

    /// <summary>
    /// XPI CONTAINER class name in MODEL training parameters. 
    /// </summary>
    public const string ClassName = "CLASS";

    /// <summary>
    /// XPI CONTAINER training parameter sublist tag.
    /// </summary>
    public const string ContainerTrainingInfo = "TRAINING_INFO";

    /// <summary>
    /// XPI CONTAINER last-update date tag.
    /// </summary>
    public const string ContainerLastUpdate = "UPDATE";

    /// <summary>
    /// XPI CONTAINER last index date tag.
    /// </summary>
    public const string ContainerLastIndex = "INDEX";

    /// <summary>
    /// XPI CONTAINER classification location tag.
    /// </summary>
    public const string ContainerLocation = "LOCATION";

    /// <summary>
    /// XPI CONTAINER threshold tag.
    /// </summary>
    public const string ContainerThreshold = "THRESHOLD";

    #endregion

    #region Proxy element data

    //Proxy tags

    /// <summary>
    /// XPI proxy fetch set size.
    /// </summary>
    public const string ProxyFetchSetSize = "SIZE";

    /// <summary>
    /// XPI proxy fetch offset.
    /// </summary>
    public const string ProxyFetchOffset = "OFFSET";

    /// <summary>
    /// XPI proxy fetch Query records in databases.
    /// </summary>
    public const string ProxyFetchQueryRecs = "TOTAL";

    /// <summary>
    /// XPI proxy system properties authserver. 
    /// </summary>
    public const string ProxySysPropsAuthServer = "AUTHSERVER";

    /// <summary>
    /// XPI proxy system properties anonymous user. 
    /// </summary>
    public const string ProxySysPropsAnonymousUser = "ANONYMOUSUSER";

    /// <summary>
    /// XPI proxy system properties anonymous user password. 
    /// </summary>
    public const string ProxySysPropsAnonymousPassword = "ANONYMOUSPASSWORD";

    /// <summary>
    /// XPI proxy system properties enable console logging. 
    /// </summary>
    public const string ProxySysPropsConsoleLogging = "CONSOLE";

    /// <summary>
    /// XPI proxy system properties enable console debug messages. 
    /// </summary>
    public const string ProxySysPropsDebugMessages = "DEBUG";

    /// <summary>
    /// XPI proxy system properties set session inactive timeout. 
    /// </summary>
    public const string ProxySysPropsReaperTimeout = "REAPER";

    /// <summary>
    /// XPI proxy cluster physical cluster indicator. 
    /// </summary>
    public const string ProxyClusterPhysical = "PHYSICAL";

    /// <summary>
    /// XPI proxy cluster replica set number indicator. 
    /// </summary>
    public const string ProxyClusterReplicaSet = "REPLICA";

    /// <summary>
    /// XPI proxy host. 
    /// </summary>
    public const string ProxyHost = "HOST";

    /// <summary>
    /// XPI proxy host address. 
    /// </summary>
    public const string ProxyHostAddress = "ADDRESS";

    /// <summary>
    /// XPI proxy host port
    /// </summary>
    public const string ProxyHostPort = "PORT";

    /// <summary>
    /// XPI proxy host credentials file
    /// </summary>
    public const string ProxyHostIniFile = "INIFILE";

    /// <summary>
    /// XPI proxy host connection timeout
    /// </summary>
    public const string ProxyHostTimeout = "TIMEOUT";

    /// <summary>
    /// XPI web service request element 
    /// </summary>
    public const string WebServiceRequest = "WS_REQ";

    /// <summary>
    /// XPI web service response element
    /// </summary>
    public const string WebServiceResponse = "WS_RESP";

    /// <summary>
    /// XPI web service server to connect to
    /// </summary>
    public const string WebServiceServerName = "SERVER";

    /// <summary>
    /// XPI web service server login credentials file
    /// </summary>
    public const string WebServiceIniFile = "INIFILE";

    /// <summary>
    /// XPI web service server connection port
    /// </summary>
    public const string WebServicePort = "PORT";

    /// <summary>
    /// XPI web service server time out per connection attempt.
    /// </summary>
    public const string WebServiceTimeout = "TIMEOUT";


    /// <summary>
    /// XPI queued request message.
    /// </summary>
    public const string QueuedMessage = "QMSG";

    /// <summary>
    /// XPI queued request description
    /// </summary>
    public const string QueuedMessageDescription = "MSG";

    /// <summary>
    /// XPI queued request input data file
    /// </summary>
    public const string QueuedMessageFile = "FILE";

    /// <summary>
    /// XPI queued request unique job id
    /// </summary>
    public const string QueuedMessageJobId = "JOB_ID";

    /// <summary>
    /// XPI queued request environment status
    /// </summary>
    public const string QueuedMessageStatus = "STATUS";

    /// <summary>
    /// XPI queued request engine output success indicator
    /// </summary>
    public const string QueuedMessageSuccess = "SUCCESS";

    #endregion

    #region Stream element data

    /// <summary>
    /// XPI block number of stream block. 
    /// </summary>
    public const string StreamBlockNumber = "BLOCK_NR";
    /// <summary>
    /// XPI size of stream block. 
    /// </summary>
    public const string StreamBlockSize = "BLOCK_SIZE";
    /// <summary>
    /// XPI more blocks flag to indicate final block.
    /// </summary>
    public const string StreamMoreBlocks = "MORE";
    /// <summary>
    /// XPI embedded block data. 
    /// </summary>
    public const string StreamBlock = "BLOCK";
    /// <summary>
    /// XPI part of stream is in.
    /// </summary>
    public const string StreamPartId = "STREAM_PART";
    /// <summary>
    /// XPI record part of stream is in. 
    /// </summary>
    public const string StreamRecordId = "STREAM_RID";
    /// <summary>
    /// XPI string rendition type for textual data (e.g., for ASE exports, or when NO_LF flag set in fetch request)
    /// </summary>
    public const string StreamTypeString = "STREAM_STRING";
    /// <summary>
    /// XPI time-to-live in seconds for stream when created with make-stream command.
    /// </summary>
    public const string StreamTTL = "STREAM_TTL";
    /// <summary>
    /// XPI total stream length in bytes.
    /// </summary>
    public const string StreamSize = "STREAM_SIZE";

    #endregion

    #region Graph element data

    /// <summary>
    /// XPI graph operation data. 
    /// </summary>
    public const string GraphOperationFind = "FIND";
    /// <summary>
    /// XPI graph SOURCE_SET and TARGET_SET resolution operation. 
    /// </summary>
    public const string GraphOperationResolve = "RESOLVE";
    /// <summary>
    /// XPI graph get_path (find shortest path) operation. 
    /// </summary>
    public const string GraphOperationGetPaths = "GET_PATHS";
    /// <summary>
    /// XPI graph get transitive_closure operation. 
    /// </summary>
    public const string GraphOperationTransitive = "TRANSITIVE";
    /// <summary>
    /// Query a set of graph vertices.
    /// </summary>
    public const string GraphOperationQuery = "QUERY";
    /// <summary>
    /// Insert edges with no corresponding query.
    /// </summary>
    public const string GraphOperationInsert = "INSERT";
    /// <summary>
    /// Insert with previous queries.
    /// </summary>
    public const string GraphOperationUpdate = "UPDATE";
    /// <summary>
    /// Delete with previous queries.
    /// </summary>
    public const string GraphOperationDelete = "DELETE";
    /// <summary>
    /// XPI graph Sync from IDF data. 
    /// </summary>
    public const string GraphOperationSynchronize = "SYNC";

    /// <summary>
    /// XPI graph QUERY subelement. 
    /// </summary>
    public const string GraphQuery = "QUERY";
    /// <summary>
    /// XPI graph SET input/output set subelement.
    /// </summary>
    public const string GraphSet = "GRAPH_SET";
    /// <summary>
    /// XPI graph SOURCE_SET input set subelement. 
    /// </summary>
    public const string GraphSourceSet = "SOURCE_SET";
    /// <summary>
    /// XPI graph TARGET_SET input set subelement. 
    /// </summary>
    public const string GraphTargetSet = "TARGET_SET";
    /// <summary>
    /// Data element naming the target set in a graph operation response. 
    /// </summary>
    public const string GraphGetTarget = "GET_TARGET";
    /// <summary>
    /// XPI graph RESULT result output set subelement.
    /// </summary>
    public const string GraphResult = "RESULT";
    /// <summary>
    /// Equal to <see cref="GraphSet" /> in a resolve statement's response.
    /// </summary>
    public const string GraphSetType = "SET_TYPE";
    /// <summary>
    /// Equal to <see cref="GraphSourceSet" /> in a resolve statement's response.
    /// </summary>
    public const string GraphSourceSetType = "SOURCE_SET_TYPE";
    /// <summary>
    /// Equal to <see cref="GraphTargetSet" /> in a resolve statement's response.
    /// </summary>
    public const string GraphTargetSetType = "TARGET_SET_TYPE";
    /// <summary>
    /// XPI graph input or output set equals the default database's graph set.
    /// </summary>
    public const string GraphSetTypeGraph = "GRAPH";
    /// <summary>
    /// XPI graph input or output set contains database records.
    /// </summary>
    public const string GraphSetTypeNormal = "NORMAL";
    /// <summary>
    /// XPI graph input or output set contains all db records.
    /// </summary>
    public const string GraphSetTypeUniverse = "UNIVERSE";
    /// <summary>
    /// XPI graph SOURCE_SET type subelement.
    /// </summary>
    public const string GraphSourceNodeType = "SOURCE_NODE_TYPE";
    /// <summary>
    /// XPI graph TARGET_SET type subelement.
    /// </summary>
    public const string GraphTargetNodeType = "TARGET_NODE_TYPE";
    /// <summary>
    /// XPI graph EXCLUSION_SET input set subelement. 
    /// </summary>
    public const string GraphExclusionSet = "EXCLUSION_SET";
    /// <summary>
    /// XPI graph count of records in input and output sets.
    /// </summary>
    public const string GraphRecordCount = "COUNT";
    /// <summary>
    /// XPI graph RESULT edge element.  
    /// </summary>
    public const string GraphEdge = "EDGE";
    /// <summary>
    /// XPI graph RESULT type string. 
    /// </summary>
    public const string GraphObjectType = "TYPE";
    /// <summary>
    /// XPI graph RESULT vertex element.  
    /// </summary>
    public const string GraphVertex = "VERTEX";
    /// <summary>
    /// XPI graph RESULT edge source item.  
    /// </summary>
    public const string GraphEdgeSource = "SOURCE";
    /// <summary>
    /// XPI graph RESULT edge target item.  
    /// </summary>
    public const string GraphEdgeTarget = "TARGET";
    /// <summary>
    /// XPI graph RESULT edge weight item.  
    /// </summary>
    public const string GraphEdgeWeight = "WEIGHT";
    /// <summary>
    /// XPI graph RESULT vertex reference item.  
    /// </summary>
    public const string GraphVertexRef = "REFERENCE";
    /// <summary>
    /// XPI graph RESULT vertex time-valid date item.  
    /// </summary>
    public const string GraphDate = "DATE";
    /// <summary>
    /// XPI graph RESULT edge time-valid time item.  
    /// </summary>
    public const string GraphTime = "TIME";
    /// <summary>
    /// XPI graph PATH result binding tag.
    /// </summary>
    public const string GraphPath = "PATH";
    /// <summary>
    /// XPI graph search results.
    /// </summary>
    public const string GraphPathSummary = "SUMMARY";
    /// <summary>
    /// XPI graph count of paths. 
    /// </summary>
    public const string GraphPathCount = "COUNT";
    /// <summary>
    /// XPI graph weight of path. 
    /// </summary>
    public const string GraphPathWeight = "WEIGHT";
    /// <summary>
    /// XPI graph request maximum paths to return each call.
    /// </summary>
    public const string GraphMaxPaths = "MAX_PATHS";
    /// <summary>
    /// XPI graph optional path algorithm specification. 
    /// </summary>
    public const string GraphPathAlgorithm = "ALGORITHM";
    /// <summary>
    /// XPI graph request multiple passes of search algorithm.
    /// </summary>
    public const string GraphAllPaths = "ALL";
    /// <summary>
    /// XPI graph request single pass of search algorithm and return the first or smallest set of optima found.
    /// </summary>
    public const string GraphShortestPath = "SHORTEST";
    /// <summary>
    /// XPI graph request maximum hops in a path.
    /// </summary>
    public const string GraphMaxDepth = "MAX_DEPTH";
    /// <summary>
    /// XPI graph query of vertices from database. 
    /// </summary>
    public const string GraphCondition = "CONDITION";
    /// <summary>
    /// XPI include reverse edges in graph search. 
    /// </summary>
    public const string GraphGetReverse = "REVERSE";
    /// <summary>
    /// XPI obtain all edges from temporal joins. 
    /// </summary>
    public const string GraphGetAllEdges = "ALL_EDGES";
    /// <summary>
    /// XPI take source set for final result in absence of a target set. 
    /// </summary>
    public const string GraphPathList = "PATH_LIST";
    /// <summary>
    /// XPI selects working and output sets. 
    /// </summary>
    public const string GraphPathListType = "PATH_LIST_TYPE";
    /// <summary>
    /// XPI uses source set for intermediates and output is only of target edges. 
    /// </summary>
    public const string GraphPathWorkingList = "WORK_LIST";
    /// <summary>
    /// XPI uses target set for intermediates and output is only of source edges. 
    /// </summary>
    public const string GraphPathResultList = "RESULT_LIST";
    /// <summary>
    /// XPI holds the return tag for the graph_comforter command. 
    /// </summary>
    public const string GraphComforterDetails = "GRAPH_DETAILS";
    /// <summary>
    /// XPI takes a snapshot for a comforter. 
    /// </summary>
    public const string GraphComforterSnapshot = "SNAPSHOT";

    #endregion


    #endregion

    /// <summary>
    /// The private constructor stops code outside this class from creating an instance. The members
    /// are all const and are read through the type name. No type outside the class can derive from
    /// it, because a derived constructor would need this constructor. Const string values are
    /// copied into each calling assembly when it is compiled. Changing a tag here therefore means
    /// rebuilding every assembly that uses it, or it will keep sending the old text.
    /// </summary>
    private XpiNames()
    {
    }
  }
}
