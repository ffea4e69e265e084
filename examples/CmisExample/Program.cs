/*
 * Runs one straight sequence against the first repository listed. Each call's result (root folder
 * id, new folder id, new document id) is the input of a later call, and the using block disposes
 * the binding after the last step. A failing call throws out of Main and ends the run, and
 * whatever it already created stays on the server.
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
using Solmeren.Cmis.WcfBinding;
using Solmeren.Cmis.WcfBinding.Clients;

namespace Solmeren.Examples.CmisExample
{
    /// <summary>
    /// Lists the repositories, creates a folder holding a text document, lists the folder and reads
    /// the document back. Endpoints and credentials come from App.config.
    /// </summary>
    internal static class Program
    {
        private static async Task Main()
        {
            var configuration = new CmisConfiguration();
            // A missing appSettings key yields null here rather than an exception.
            configuration.UserName.UserName = ConfigurationManager.AppSettings["UserName"];
            configuration.UserName.Password = ConfigurationManager.AppSettings["Password"];

            using (ICmisBinding binding = new CmisWcfBinding(new CmisClientFactory(configuration)))
            {
                var repositories = binding.GetService<IRepositoryService>();
                foreach (IRepositoryInfo repository in await repositories.GetRepositories())
                {
                    Console.WriteLine($"Repository: {repository.Id} ({repository.Name})");
                }

                // First throws InvalidOperationException if the server lists no repository. The
                // info fetched here supplies the root folder id, which is used as the new folder's
                // parent.
                IRepositoryInfo info = await repositories.GetRepositoryInfo(new RepositoryId((await repositories.GetRepositories()).First().Id));
                var repositoryId = new RepositoryId(info.Id);
                var objects = binding.GetService<IObjectService>();

                // The UTC stamp, to the second, gives each run its own folder name unless two runs
                // start within the same second.
                FolderId folder = await objects.CreateFolder(repositoryId, Properties("cmis:folder", "Example " + DateTime.UtcNow.ToString("yyyyMMdd-HHmmss")), new FolderId(info.RootFolderId), null, null, null);
                Console.WriteLine($"Created folder {folder.Id}");

                byte[] text = Encoding.UTF8.GetBytes("Hello from the CMIS WCF binding.");
                // The declared length text.Length is the UTF-8 byte count, not the character
                // count. Here both are equal because the text is ASCII.
                DocumentId document = await objects.CreateDocument(repositoryId, Properties("cmis:document", "hello.txt"), folder,
                    new ContentStream(new MemoryStream(text), "hello.txt", text.Length, "text/plain"), VersioningState.Major, null, null, null);
                Console.WriteLine($"Created document {document.Id}");

                // In CMIS getChildren argument order the true is includePathSegment, which fills
                // the PathSegment printed below.
                foreach (IObjectInFolder child in await binding.GetService<INavigationService>().GetChildren(repositoryId, folder, null, null, false, null, null, true, null, null))
                {
                    Console.WriteLine($"Child: {child.PathSegment} [{child.Object.Properties["cmis:objectTypeId"].FirstValueAsString}] {child.Object.Id}");
                }

                // Both usings dispose at the end of the block, the reader first and then the
                // content stream.
                using (IContentStream content = await objects.GetContentStream(repositoryId, document, null, null, null))
                using (var reader = new StreamReader(content.Stream, Encoding.UTF8))
                {
                    Console.WriteLine($"Content ({content.MimeType}, {content.Length} bytes): {reader.ReadToEnd()}");
                }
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
