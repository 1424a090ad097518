/*
 * Describes a remote repository interface that IIOP.NET marshals to an IDL object under the
 * repository ID given below. It exposes three revision markers as read-only attributes. It also
 * has read operations that return configuration packets by name, by type or by change, operations
 * for managing tags, and operations that change revisions, such as Update, Revert and Commit in
 * both synchronous and asynchronous form. Names travel as CosNaming NameComponent sequences, and
 * each operation lists its declared failures from ConfigRepository_package.
 */
using Ch.Elca.Iiop.Idl;
using omg.org.CosNaming;


namespace garvito.ru.InfraServer
{
    namespace _New
    {
        [InterfaceType(IdlTypeInterface.ConcreteInterface)]
        [RepositoryID("IDL:garvito.ru/InfraServer/New/ConfigRepository:1.0")]
        public interface ConfigRepository : Ch.Elca.Iiop.Idl.IIdlEntity {

            /// <summary>
            /// Head, Tail and Current are IDL read-only attributes. The FromIdlName on each getter
            /// fixes the wire operation name, so it must change together with the IDL if an
            /// attribute is renamed.
            /// </summary>
            [FromIdlName("Head")]
            SIdSet Head {
                [FromIdlName("_get_Head")]
                get;
            }

            [FromIdlName("Tail")]
            SIdSet Tail {
                [FromIdlName("_get_Tail")]
                get;
            }

            [FromIdlName("Current")]
            SIdSet Current {
                [FromIdlName("_get_Current")]
                get;
            }

            /// <summary>
            /// IdlSequence(0) marks the returned array as an IDL sequence at nesting level 0.
            /// Unlike most read operations here, GetRevisionInfo declares no exceptions.
            /// </summary>
            [FromIdlName("GetRevisionInfo")]
            [return:IdlSequence(0)]
            SRevisionInfo[] GetRevisionInfo(SIdSet from, SIdSet _to);

            /// <summary>
            /// Returns a sequence of sequences. Level 0 is the list of names and level 1 is each
            /// name's NameComponent path, which matches the jagged array shape.
            /// </summary>
            [FromIdlName("GetAllNames")]
            [ThrowsIdlException(typeof(ConfigRepository_package.XFailed))]
            [return:IdlSequence(0)]
            [return:IdlSequence(1)]
            omg.org.CosNaming.NameComponent[][] GetAllNames()
            
                ;

            [FromIdlName("GetAllConfig")]
            [ThrowsIdlException(typeof(ConfigRepository_package.XFailed))]
            [return:IdlSequence(0)]
            SConfigPacket[] GetAllConfig()
                ;

            /// <summary>
            /// WideChar(false) with StringValue sends objectType as a narrow IDL string rather than
            /// a wstring or a boxed value; every string in this interface uses the same pair.
            /// </summary>
            [FromIdlName("GetTypedConfig")]
            [ThrowsIdlException(typeof(ConfigRepository_package.XFailed))]
            [return:IdlSequence(0)]
            SConfigPacket[] GetTypedConfig([WideChar(false)][StringValue()] string objectType)
                ;

            /// <summary>
            /// The single-name lookups also declare XNotFound, while the multi-name variants below
            /// declare only XFailed.
            /// </summary>
            [FromIdlName("GetConfig")]
            [ThrowsIdlException(typeof(ConfigRepository_package.XFailed))]
            [ThrowsIdlException(typeof(ConfigRepository_package.XNotFound))]
            SConfigPacket GetConfig([IdlSequence(0)] omg.org.CosNaming.NameComponent[] serviceName)
                ;

            [FromIdlName("GetConfigPart")]
            [ThrowsIdlException(typeof(ConfigRepository_package.XFailed))]
            [ThrowsIdlException(typeof(ConfigRepository_package.XNotFound))]
            SConfigPacket GetConfigPart([IdlSequence(0)] omg.org.CosNaming.NameComponent[] serviceName, int mask)
                ;

            [FromIdlName("GetSeveralConfigs")]
            [ThrowsIdlException(typeof(ConfigRepository_package.XFailed))]
            [return:IdlSequence(0)]
            SConfigPacket[] GetSeveralConfigs([IdlSequence(0)] [IdlSequence(1)] omg.org.CosNaming.NameComponent[][] servicesNames)
                ;

            /// <summary>
            /// The attributes appear in the opposite order to GetSeveralConfigs, but the numbers,
            /// not the order, set the nesting levels, so both parameters have the same shape.
            /// </summary>
            [FromIdlName("GetSeveralConfigParts")]
            [ThrowsIdlException(typeof(ConfigRepository_package.XFailed))]
            [return:IdlSequence(0)]
            SConfigPacket[] GetSeveralConfigParts([IdlSequence(1)] [IdlSequence(0)] omg.org.CosNaming.NameComponent[][] servicesNames, int mask)
                ;

            [FromIdlName("GetChangedConfig")]
            [ThrowsIdlException(typeof(ConfigRepository_package.XFailed))]
            [return:IdlSequence(0)]
            SConfigPacket[] GetChangedConfig([IdlSequence(0)] SConfigPacketInfo[] packets, int mask)
                ;

            [FromIdlName("SuggestObjectId")]
            [return:WideChar(false)][return:StringValue()]
            string SuggestObjectId([WideChar(false)][StringValue()] string objectType);

            [FromIdlName("GetTags")]
            [ThrowsIdlException(typeof(ConfigRepository_package.XFailed))]
            [return:IdlSequence(0)]
            STagRevisionPair[] GetTags()
                ;

            [FromIdlName("Tag")]
            [ThrowsIdlException(typeof(ConfigRepository_package.XTagAlreadyExists))]
            [ThrowsIdlException(typeof(ConfigRepository_package.XFailed))]
            [ThrowsIdlException(typeof(ConfigRepository_package.XIncorrectTagName))]
            void Tag([StringValue()][WideChar(false)] string name, SIdSet revision, bool replace)
                ;

            [FromIdlName("RemoveTag")]
            [ThrowsIdlException(typeof(ConfigRepository_package.XFailed))]
            [ThrowsIdlException(typeof(ConfigRepository_package.XIncorrectTagName))]
            void RemoveTag([WideChar(false)][StringValue()] string name)
                ;

            [FromIdlName("Update")]
            [ThrowsIdlException(typeof(ConfigRepository_package.XFailed))]
            void Update(SIdSet revision)
                ;

            [FromIdlName("Revert")]
            [ThrowsIdlException(typeof(ConfigRepository_package.XFailed))]
            void Revert(SIdSet revision, [WideChar(false)][StringValue()] string comment)
                ;

            /// <summary>
            /// Commit declares four exceptions. XCurrentStateChanged and XRetry carry no fields,
            /// while XFailed and XInconsistentChangeSet each carry a Reason string.
            /// </summary>
            [FromIdlName("Commit")]
            [ThrowsIdlException(typeof(ConfigRepository_package.XFailed))]
            [ThrowsIdlException(typeof(ConfigRepository_package.XCurrentStateChanged))]
            [ThrowsIdlException(typeof(ConfigRepository_package.XInconsistentChangeSet))]
            [ThrowsIdlException(typeof(ConfigRepository_package.XRetry))]
            SCommitResult Commit(SChangeSet changeset, [StringValue()][WideChar(false)] string comment)
                ;
            /// <summary>
            /// CommitAsync takes the same arguments as Commit but returns a string and declares no
            /// exceptions. CommitAsyncIsFinished takes a commitId string and reports an
            /// ECommitAsyncState.
            /// </summary>
            [FromIdlName("CommitAsync")]
            [return:WideChar(false)][return:StringValue()]
            string CommitAsync(SChangeSet changeset, [WideChar(false)][StringValue()] string comment);

            [FromIdlName("CommitAsyncIsFinished")]
            ECommitAsyncState CommitAsyncIsFinished([WideChar(false)][StringValue()] string commitId);

            [FromIdlName("IsEmpty")]
            bool IsEmpty();
        }
    }
}
