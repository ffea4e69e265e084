/*
 * Stores WS-Federation sign-in artifacts in SQL Server through four stored procedures, keyed by
 * the Base64 text of each artifact id. Each Begin method opens its own connection, binds
 * parameters and starts the command asynchronously. It hands a QueryState holding the typed async
 * result, the command and the id to a private callback. The callback ends the command, closes its
 * connection, disposes it, and completes the typed async result with either the value or the
 * caught exception, which the matching End method collects. WriteData turns artifact payloads into
 * XML text, and ReadData parses them back according to the stored kind.
 */
namespace Solmeren.IdentityModel.Engine.ArtifactStorage
{
    using System;
    using System.Configuration;
    using System.Data;
    using System.Data.SqlClient;
    using System.Globalization;
    using System.IO;
    using System.ServiceModel.Security;
    using System.Xml;
    using Solmeren.IdentityModel.Configuration;
    using Solmeren.IdentityModel.Protocols.Saml2;
    using Solmeren.IdentityModel.Protocols.WSTrust;
    using Microsoft.IdentityModel.Protocols.WSTrust;
    using Microsoft.IdentityModel.Tokens;
    using Solmeren.IdentityModel.Threading;
    using Microsoft.IdentityModel.Threading;
    using System.Diagnostics.Contracts;


    /// <summary>
    /// SQL Server implementation of new artifact storage mechanism for WsFederation passive sign-in protocol.
    /// </summary>
    public class SqlArtifactStorage : IArtifactStorage
    {
        #region Stored procedures region
        /// <summary>
        /// Names of the stored procedures run with CommandType.StoredProcedure; the parameters
        /// below are bound by name (ArtifactId, ExpirationTime, Kind, Data), so those names must
        /// match the procedure definitions.
        /// </summary>
        private const string SqlAddArtifact = "ArtifactStore.CreateArtifact";
        private const string SqlRemoveArtifact = "ArtifactStore.DeleteArtifact";
        private const string SqlGetArtifact = "ArtifactStore.GetArtifact";
        private const string SqlExpireArtifact = "ArtifactStore.Expire";
        #endregion

        /// <summary>
        /// The message property the WS-Federation provider and the reference service keep the
        /// WS-Trust version in.
        /// </summary>
        private const string TrustVersionKey = "TrustVersion";

        /// <summary>
        /// Sql connection string
        /// </summary>
        private readonly string connectionString;

        /// <summary>
        /// Carries what a completion callback needs from its Begin method: the typed async result
        /// to complete, the command to end and dispose, and the artifact id, which the add callback
        /// hands back as the result of EndAdd.
        /// </summary>
        private class QueryState : SqlQueryState
        {
            /// <summary>
            /// The cache item's key 
            /// </summary>
            private byte[] artifactId;

            public QueryState(AsyncResult asyncResult, SqlCommand sqlCommand, byte[] artifactId)
                : base(asyncResult, sqlCommand)
            {
                Contract.Requires(asyncResult != null, "asyncResult != null");
                Contract.Requires(sqlCommand != null, "sqlCommand != null");
                this.artifactId = artifactId;
            }

            public byte[] ArtifactId
            {
                get
                {
                    return this.artifactId;
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SqlArtifactStorage"/> class.
        /// </summary>
        /// <param name="initializeData">The connection name.</param>
        public SqlArtifactStorage(string initializeData)
        {
            // Null and empty names are rejected before any configuration lookup.
            if (string.IsNullOrEmpty(initializeData))
            {
                throw new ArtifactStorageConfigurationException("Connection_name_not_specified");
            }

            // The argument names an entry in the application's connectionStrings section; a
            // missing entry leaves the field null, so a missing entry and an entry with an empty
            // string both end in the exception below.
            var connectionStringSettings = ConfigurationManager.ConnectionStrings[initializeData];
            if (connectionStringSettings != null)
            {
                this.connectionString = connectionStringSettings.ConnectionString;
            }

            if (string.IsNullOrEmpty(this.connectionString))
            {
                throw new ArtifactStorageConfigurationException("Connection_string_not_found");
            }
        }

        /// <summary>
        /// Begins the add operation
        /// </summary>
        /// <param name="data">Artifact's data.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="state">The state.</param>
        /// <returns>
        /// The async result.
        /// </returns>
        /// <exception cref="System.ArgumentNullException">data</exception>
        public IAsyncResult BeginAdd(ArtifactStorageData data, AsyncCallback callback, object state)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            // GetSqlConnection returns an already opened connection that belongs to this command
            // alone; OnQueryAddComplete closes it through DisposeSqlCommand.
            var query = new SqlCommand(SqlAddArtifact, this.GetSqlConnection());
            // Ids are sent as Base64 text, for example the bytes 01 02 03 become "AQID"; BeginGet
            // and BeginRemove encode the same way, so their lookups match the stored key.
            query.Parameters.Add(new SqlParameter("ArtifactId", Convert.ToBase64String(data.Id)));
            query.Parameters.Add(new SqlParameter("ExpirationTime", data.Expire));
            // The kind is stored as a single byte and cast back to ArtifactKind when read, so kind
            // values must fit in 0 to 255.
            query.Parameters.Add(new SqlParameter("Kind", (byte)data.Kind));
            // The payload is serialized here, synchronously, so serialization errors come out of
            // BeginAdd itself and not through EndAdd.
            query.Parameters.Add(new SqlParameter("Data", WriteData(data.Data)));
            query.CommandType = CommandType.StoredProcedure;

            var asyncResult = new TypedAsyncResult<byte[]>(callback, state);
            // The id travels in QueryState so the callback can complete the async result with it,
            // since the add procedure returns nothing that is read back.
            query.BeginExecuteNonQuery(this.OnQueryAddComplete, new QueryState(asyncResult, query, data.Id));

            IAsyncResult result = asyncResult;
            Contract.Ensures(result != null, "Contract.Result<IAsyncResult>() != null");
            return result;
        }

        /// <summary>
        /// Ends the add operation.
        /// </summary>
        /// <param name="result">The result.</param>
        /// <returns>
        /// Artifact's id.
        /// </returns>
        /// <exception cref="System.ArgumentNullException">result</exception>
        public byte[] EndAdd(IAsyncResult result)
        {
            if (result == null)
            {
                throw new ArgumentNullException("result");
            }

            Contract.Assume(result is TypedAsyncResult<byte[]>, "result is TypedAsyncResult<byte[]>");

            // Returns the id that was given to BeginAdd, not a value read from the database.
            var artifactId = IAsyncResultExtension.EndWithDispose<byte[], TypedAsyncResult<byte[]>>(result);
            Contract.Ensures(Contract.Result<byte[]>() != null, "Contract.Result<byte[]>() != null");
            Contract.Ensures(Contract.Result<byte[]>().Length > 0, "Contract.Result<byte[]>().Length > 0");
            return artifactId;
        }

        /// <summary>
        /// Begins the remove operation.
        /// </summary>
        /// <param name="artifactId">Artifact's id.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="state">The state.</param>
        /// <returns>
        /// The async result
        /// </returns>
        /// <exception cref="System.ArgumentNullException">artifactId
        /// or
        /// artifactId</exception>
        public IAsyncResult BeginRemove(byte[] artifactId, AsyncCallback callback, object state)
        {
            if (artifactId == null)
            {
                throw new ArgumentNullException("artifactId");
            }

            // An empty id is rejected like a null one, with the same exception type.
            if (artifactId.Length == 0)
            {
                throw new ArgumentNullException("artifactId");
            }

            var query = new SqlCommand(SqlRemoveArtifact, this.GetSqlConnection());
            query.Parameters.Add(new SqlParameter("ArtifactId", Convert.ToBase64String(artifactId)));
            query.CommandType = CommandType.StoredProcedure;


            // Completes with the delete's affected row count, which EndRemove discards, so a count
            // of zero is not turned into an error by this class.
            var asyncResult = new TypedAsyncResult<int>(callback, state);
            query.BeginExecuteNonQuery(this.OnQueryRemoveComplete, new QueryState(asyncResult, query, artifactId));

            IAsyncResult result = asyncResult;
            Contract.Ensures(result != null, "Contract.Result<IAsyncResult>() != null");
            return result;
        }

        /// <summary>
        /// Ends the remove operation.
        /// </summary>
        /// <param name="result">The result.</param>
        /// <exception cref="System.ArgumentNullException">result</exception>
        public void EndRemove(IAsyncResult result)
        {
            if (result == null)
            {
                throw new ArgumentNullException("result");
            }

            Contract.Assume(result is TypedAsyncResult<int>, "result is TypedAsyncResult<int>");

            IAsyncResultExtension.EndWithDispose<int, TypedAsyncResult<int>>(result);
        }

        /// <summary>
        /// Begins the get operation.
        /// </summary>
        /// <param name="artifactId">Artifact's id.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="state">The state.</param>
        /// <returns>
        /// The async result.
        /// </returns>
        /// <exception cref="System.ArgumentNullException">artifactId
        /// or
        /// artifactId</exception>
        public IAsyncResult BeginGet(byte[] artifactId, AsyncCallback callback, object state)
        {
            if (artifactId == null)
            {
                throw new ArgumentNullException("artifactId");
            }

            if (artifactId.Length == 0)
            {
                throw new ArgumentNullException("artifactId");
            }

            var query = new SqlCommand(SqlGetArtifact, this.GetSqlConnection());
            query.Parameters.Add(new SqlParameter("ArtifactId", Convert.ToBase64String(artifactId)));
            query.CommandType = CommandType.StoredProcedure;

            var asyncResult = new TypedAsyncResult<ArtifactStorageData>(callback, state);
            // A reader is used here instead of a non-query because the procedure returns the
            // artifact's columns as a result set, read in OnQueryGetComplete.
            query.BeginExecuteReader(this.OnQueryGetComplete, new QueryState(asyncResult, query, artifactId));

            IAsyncResult result = asyncResult;
            Contract.Ensures(result != null, "Contract.Result<IAsyncResult>() != null");
            return result;
        }

        /// <summary>
        /// Ends the get operation.
        /// </summary>
        /// <param name="result">The result.</param>
        /// <returns>
        /// The artifact.
        /// </returns>
        /// <exception cref="System.ArgumentNullException">result</exception>
        public ArtifactStorageData EndGet(IAsyncResult result)
        {
            if (result == null)
            {
                throw new ArgumentNullException("result");
            }

            Contract.Assume(result is TypedAsyncResult<ArtifactStorageData>, "result is TypedAsyncResult<ArtifactStorageData>");

            // The callback completes the result with either the artifact read from the first row
            // or the exception it caught, for example ArtifactNotFoundException when the procedure
            // returned no rows.
            var artifact = IAsyncResultExtension.EndWithDispose<ArtifactStorageData, TypedAsyncResult<ArtifactStorageData>>(result);
            return artifact;
        }

        /// <summary>
        /// Expires the artifacts.
        /// </summary>
        public void Expire()
        {
            // Unlike the other operations this runs synchronously, on its own opened connection,
            // which DisposeSqlCommand closes afterwards.
            var query = new SqlCommand(SqlExpireArtifact, this.GetSqlConnection());
            query.CommandType = CommandType.StoredProcedure;
            query.ExecuteNonQuery();

            DisposeSqlCommand(query);
        }

        /// <summary>
        /// Disposes the SQL command.
        /// </summary>
        /// <param name="command">The command.</param>
        private static void DisposeSqlCommand(SqlCommand command)
        {
            // The connection is closed before the command is disposed because every command here
            // owns the connection GetSqlConnection opened for it.
            if (command != null)
            {
                if (command.Connection != null)
                {
                    command.Connection.Close();
                }

                command.Dispose();
            }
        }

        /// <summary>
        /// Callback for query to add artifact
        /// </summary>
        /// <param name="asyncResult">The async result.</param>
        private void OnQueryAddComplete(IAsyncResult asyncResult)
        {
            Contract.Requires(asyncResult != null, "asyncResult != null");
            var asyncState = asyncResult.AsyncState as QueryState;
            Contract.Assert(asyncState != null, "asyncState != null");
            // Any failure of the command is caught instead of being thrown from the callback, and
            // is carried to the async result.
            Exception exception = null;
            try
            {
                asyncState.SqlCommand.EndExecuteNonQuery(asyncResult);
            }
            catch (Exception e)
            {
                exception = e;
            }
            finally
            {
                // Runs whether or not EndExecuteNonQuery threw, so the connection is released
                // before the waiting caller is completed.
                DisposeSqlCommand(asyncState.SqlCommand);
            }

            Contract.Assert(asyncState.AsyncResult is TypedAsyncResult<byte[]>, "asyncResult");
            ((TypedAsyncResult<byte[]>)asyncState.AsyncResult).Complete(asyncState.ArtifactId, false, exception);
        }

        /// <summary>
        /// Callback for query to remove artifact
        /// </summary>
        /// <param name="asyncResult">The async result.</param>
        private void OnQueryRemoveComplete(IAsyncResult asyncResult)
        {
            Contract.Requires(asyncResult != null, "asyncResult != null");
            var asyncState = asyncResult.AsyncState as QueryState;
            Contract.Assert(asyncState != null, "asyncState != null");
            // The delete's affected row count; it stays 0 when the command fails.
            int result = 0;
            Exception exception = null;
            try
            {
                result = asyncState.SqlCommand.EndExecuteNonQuery(asyncResult);
            }
            catch (Exception e)
            {
                exception = e;
            }
            finally
            {
                DisposeSqlCommand(asyncState.SqlCommand);
            }

            Contract.Assert(asyncState.AsyncResult is TypedAsyncResult<int>, "asyncResult");
            ((TypedAsyncResult<int>)asyncState.AsyncResult).Complete(result, false, exception);
        }

        /// <summary>
        /// Callback for query to get artifact
        /// </summary>
        /// <param name="asyncResult">The async result.</param>
        private void OnQueryGetComplete(IAsyncResult asyncResult)
        {
            Contract.Requires(asyncResult != null, "asyncResult != null");
            var asyncState = asyncResult.AsyncState as QueryState;
            Contract.Assert(asyncState != null, "asyncState != null");

            Exception exception = null;
            // Created before the try so that Complete always receives an object; when the read
            // fails, the caught exception is passed along with it.
            var result = new ArtifactStorageData(new byte[] { 0x01 }, ArtifactKind.None);
            try
            {
                // The reader is disposed inside the try, before the finally block closes the
                // connection the reader depends on.
                using (SqlDataReader reader = asyncState.SqlCommand.EndExecuteReader(asyncResult))
                {
                    // No rows means the store does not know the id; the exception is caught below
                    // and handed to the async result like any other failure.
                    if (!reader.HasRows)
                    {
                        throw new ArtifactNotFoundException();
                    }

                    // Only the first row is read; any further rows are ignored.
                    reader.Read();

                    result.Id = Convert.FromBase64String(reader.GetString(reader.GetOrdinal("ArtifactId")));
                    result.Kind = (ArtifactKind)reader.GetByte(reader.GetOrdinal("Kind"));
                    result.Expire = reader.GetDateTime(reader.GetOrdinal("ExpirationTime"));
                    int dataOrdinal = reader.GetOrdinal("Data");
                    // A NULL Data column leaves Data as the constructor set it; otherwise the text
                    // is parsed by the kind read two lines above, so Kind has to be read first.
                    if (!reader.IsDBNull(dataOrdinal))
                    {
                        result.Data = ReadData(result.Kind, reader.GetString(dataOrdinal));
                    }
                }
            }
            catch (Exception e)
            {
                exception = e;
            }
            finally
            {
                DisposeSqlCommand(asyncState.SqlCommand);
            }

            Contract.Assert(asyncState.AsyncResult is TypedAsyncResult<ArtifactStorageData>, "asyncResult");
            ((TypedAsyncResult<ArtifactStorageData>)asyncState.AsyncResult).Complete(result, false, exception);
        }

        /// <summary>
        /// Writes the artifact's data in the XML form the protocols send it in: a token (kind
        /// SecurityToken) as its XML, a SAML 2.0 message or a WS-Trust message (kind SamlMessage)
        /// as their serializers write them.
        /// </summary>
        private static string WriteData(object data)
        {
            // The token handler collection is taken from the current token issuer configuration on
            // every call, and the handlers registered under "OnBehalfOf" write both tokens and
            // SAML messages.
            var handlers = TokenIssuerSection.Current.SecurityTokenService.SecurityTokenServiceConfiguration.SecurityTokenHandlerCollectionManager;
            var text = new StringWriter(CultureInfo.InvariantCulture);
            // The XML declaration is omitted so the stored text is just the element, which
            // ReadData loads back with LoadXml.
            using (var writer = XmlWriter.Create(text, new XmlWriterSettings { OmitXmlDeclaration = true }))
            {
                var token = data as SecurityTokenElement;
                var trustMessage = data as WSTrustMessage;
                // Tokens that still carry their XML are written as that XML unchanged; others are
                // rebuilt from the token object by the handlers.
                if (token != null && token.SecurityTokenXml != null)
                {
                    token.SecurityTokenXml.WriteTo(writer);
                }
                else if (token != null)
                {
                    handlers["OnBehalfOf"].WriteToken(writer, token.GetSecurityToken());
                }
                else if (trustMessage != null)
                {
                    object version;
                    // The trust version comes from the message's properties, where ReadData
                    // records it; a missing entry or one that is not a TrustVersion falls back to
                    // TrustVersion.Default.
                    trustMessage.Properties.TryGetValue(TrustVersionKey, out version);
                    new WSTrustProtocolSerializer(new WSTrustSerializationContext(handlers)).WriteWsTrustMessage(writer, trustMessage, (version as TrustVersion) ?? TrustVersion.Default);
                }
                else
                {
                    // Any object that is neither a token element nor a WS-Trust message is cast to
                    // Saml2Message, so an object of another type throws InvalidCastException out
                    // of BeginAdd.
                    new Saml2ProtocolSerializer(null, null, handlers["OnBehalfOf"]).WriteSamlMessage(writer, (Saml2Message)data);
                }
            }

            return text.ToString();
        }

        /// <summary>
        /// Reads back what <see cref="WriteData"/> wrote, to the object the resolution services
        /// expect for the kind.
        /// </summary>
        private static object ReadData(ArtifactKind kind, string text)
        {
            var handlers = TokenIssuerSection.Current.SecurityTokenService.SecurityTokenServiceConfiguration.SecurityTokenHandlerCollectionManager;
            // PreserveWhitespace keeps the stored text exactly as written, and a null XmlResolver
            // stops loading from resolving external resources.
            var document = new XmlDocument { PreserveWhitespace = true, XmlResolver = null };
            document.LoadXml(text);
            // The stored kind alone decides the token case; every other kind is told apart by the
            // XML itself.
            if (kind == ArtifactKind.SecurityToken)
            {
                return new SecurityTokenElement(document.DocumentElement, handlers["OnBehalfOf"]);
            }

            using (var reader = new XmlNodeReader(document))
            {
                // Positions the reader on the root element so the serializers can test and read
                // it.
                reader.MoveToContent();
                var trustSerializer = new WSTrustProtocolSerializer(new WSTrustSerializationContext(handlers));
                // Anything the WS-Trust serializer does not recognise is read as a SAML 2.0
                // message.
                if (!trustSerializer.CanReadWsTrustMesage(reader))
                {
                    return new Saml2ProtocolSerializer(null, null, handlers["OnBehalfOf"]).ReadSamlMessage(reader);
                }

                TrustVersion version;
                WSTrustMessage message = trustSerializer.ReadWsTrustMessage(reader, out version);
                // Records the version that was read, so a later WriteData writes the message back
                // in the same version.
                message.Properties[TrustVersionKey] = version;
                return message;
            }
        }

        /// <summary>
        /// Gets the SQL connection.
        /// </summary>
        /// <returns>SQL connection object</returns>
        private SqlConnection GetSqlConnection()
        {
            // Asynchronous processing is switched on because SqlClient's BeginExecute methods on
            // .NET Framework require it in the connection string; each call builds and opens a new
            // connection and returns it open, and the caller must close it.
            var csBuilder = new SqlConnectionStringBuilder(this.connectionString) { AsynchronousProcessing = true };
            var connection = new SqlConnection(csBuilder.ToString());
            connection.Open();
            return connection;
        }
    }
}
