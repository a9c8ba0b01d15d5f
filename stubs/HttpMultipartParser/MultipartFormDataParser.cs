// Stand-in for the HttpMultipartParser package, which the package registry does not serve. It holds only
// the members that FrimsApi.UpdateUserDetail calls and hands the parsing on to
// Microsoft.AspNetCore.WebUtilities (MultipartReader); a null boundary is read from the body's first line.
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Net.Http.Headers;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace HttpMultipartParser
{
    public class FilePart
    {
        public string FileName { get; set; }
        public Stream Data { get; set; }
    }

    public class ParameterPart
    {
        public string Name { get; set; }
        public string Data { get; set; }
    }

    public class MultipartFormDataParser
    {
        public List<FilePart> Files { get; } = new List<FilePart>();
        public List<ParameterPart> Parameters { get; } = new List<ParameterPart>();

        /// <summary>
        /// This stub ignores binaryMimeTypes and ignoreInvalidParts. The package treats parts whose
        /// content type is in binaryMimeTypes as files and, with ignoreInvalidParts set, skips
        /// malformed parts instead of throwing.
        /// </summary>
        public static MultipartFormDataParser Parse(Stream stream, string boundary, Encoding encoding, int bufferSize, string[] binaryMimeTypes, bool ignoreInvalidParts)
        {
            var body = new MemoryStream();
            stream.CopyTo(body);
            body.Position = 0;
            if (boundary == null)
            {
                string first = new StreamReader(body).ReadLine() ?? "";
                if (!first.StartsWith("--"))
                    throw new InvalidDataException("The body is not multipart.");
                boundary = first.Substring(2).Trim();
                body.Position = 0;
            }

            var parser = new MultipartFormDataParser();
            var reader = new MultipartReader(boundary, body, bufferSize);
            MultipartSection section;
            while ((section = reader.ReadNextSectionAsync().GetAwaiter().GetResult()) != null)
            {
                var disposition = ContentDispositionHeaderValue.Parse(section.ContentDisposition);
                var data = new MemoryStream();
                section.Body.CopyTo(data);
                data.Position = 0;
                if (disposition.IsFileDisposition())
                    parser.Files.Add(new FilePart { FileName = HeaderUtilities.RemoveQuotes(disposition.FileName).Value, Data = data });
                else
                    parser.Parameters.Add(new ParameterPart { Name = HeaderUtilities.RemoveQuotes(disposition.Name).Value, Data = (encoding ?? Encoding.UTF8).GetString(data.ToArray()) });
            }
            return parser;
        }
    }
}
