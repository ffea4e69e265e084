/*
 * Walks one sequence against the first listed repository, using three services from one binding.
 * The advanced service handles the user folder and the archive date, the streamed service writes
 * and reads the content, and the plain object service reads the archived-on property back. Each
 * step uses an id returned by an earlier one.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Solmeren.Cmis.Abstractions;
using Solmeren.Cmis.Abstractions.Bindings;
using Solmeren.Cmis.Abstractions.Bindings.Services;
using Solmeren.Edk.Abstractions.Bindings.Services;
using Solmeren.Edk.WcfBinding;

namespace Solmeren.Examples.EdkExample
{
    /// <summary>
    /// Gets or creates a user folder, creates a document in it with streamed content, reads the
    /// content back and sets the document's archived-on date. Endpoints and credentials come from
    /// App.config.
    /// </summary>
    internal static class Program
    {
        private static async Task Main()
        {
            var configuration = new EdkConfiguration();
            // Missing appSettings keys give null values here.
            configuration.SetClientCreditals(ConfigurationManager.AppSettings["UserName"], ConfigurationManager.AppSettings["Password"]);

            using (var binding = new EdkWcfBinding(configuration))
            {
                var repositoryId = new RepositoryId((await binding.GetService<IRepositoryService>().GetRepositories()).First().Id);
                Console.WriteLine($"Repository: {repositoryId.Id}");

                var advanced = binding.GetService<IAdvancedService>();
                // The transactionId and filter arguments are left null.
                IObjectInfo userFolder = await advanced.GetOrCreateUserFolder(repositoryId, "jdoe", "EdkExample", null, null);
                Console.WriteLine($"User folder: {userFolder.Id} ({userFolder.Properties["cmis:path"].FirstValueAsString})");

                var streams = binding.GetService<IObjectStreamManagementService>();
                byte[] text = Encoding.UTF8.GetBytes("Hello from the Edk WCF binding.");
                // The timestamped name keeps documents from different runs apart in the shared
                // user folder, unless two runs start within the same second.
                string name = "hello-" + DateTime.UtcNow.ToString("yyyyMMdd-HHmmss") + ".txt";
                // The ContentStream carries only name, length and MIME type, with a null Stream.
                // The bytes travel in the last argument as a separate stream.
                DocumentId document = await streams.CreateDocument(repositoryId, Properties("cmis:document", name), new FolderId(userFolder.Id),
                    new ContentStream((Stream)null, name, text.Length, "text/plain"), VersioningState.Major, null, null, null, new MemoryStream(text));
                Console.WriteLine($"Created document {document.Id}");

                using (IContentStream content = await streams.GetContentStream(repositoryId, document, null, null, null))
                using (var reader = new StreamReader(content.Stream, Encoding.UTF8))
                {
                    Console.WriteLine($"Content ({content.MimeType}, {content.Length} bytes): {reader.ReadToEnd()}");
                }

                // Properties are fetched only after SetArchivedOn, so the edk:archivedOn value
                // printed below reflects this call.
                IObjectIdChangeToken archived = await advanced.SetArchivedOn(repositoryId, document);
                IPropertyDictionary properties = await binding.GetService<IObjectService>().GetProperties(repositoryId, document, null);
                Console.WriteLine($"Archived {archived.Id.Id} (change token {archived.ChangeToken}) on {properties["edk:archivedOn"].FirstValueAsString}");
            }
        }

        private static IPropertyDictionary Properties(string typeId, string name)
        {
            var properties = new PropertyDictionary();
            properties.Add(new PropertyId(new PropertyIdDefinition { Id = "cmis:objectTypeId" }, new[] { typeId }));
            properties.Add(new PropertyString(new PropertyStringDefinition { Id = "cmis:name" }, new[] { name }));
            return properties;
        }
    }
}
