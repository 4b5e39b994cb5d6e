/*
 * Checks that a request field marked with a bare DataMember attribute, with no Name set, appears
 * in GetParams keyed by its property name, for both a post-file and an upload-file request.
 */
using System.Runtime.Serialization;
using Sytazo.Pipe.Http;
using Xunit;

namespace Sytazo.Pipe.Tests
{
    public class FileRequestTests
    {
        /// <summary>
        /// Neither class carries DataContract, so Owner has only the unnamed DataMember to go on.
        /// </summary>
        private class NotePostRequest : PostFileRequest
        {
            [DataMember]
            public string Owner { get; set; }
        }

        private class NoteUploadWithoutNamesRequest : UploadFileRequest
        {
            [DataMember]
            public string Owner { get; set; }
        }

        [Fact]
        public void APostedFieldWithoutADataMemberNameIsKeyedByThePropertyName()
        {
            var fields = new NotePostRequest { Owner = "ann" }.GetParams();

            Assert.Equal("ann", fields["Owner"]);
        }

        [Fact]
        public void AnUploadedFieldWithoutADataMemberNameIsKeyedByThePropertyName()
        {
            var fields = new NoteUploadWithoutNamesRequest { Owner = "ann" }.GetParams();

            Assert.Equal("ann", fields["Owner"]);
        }
    }
}
