/*
 * Round-trips a record through the binary and XML file helpers and checks each failure path.
 * Failed binary saves return false, and a failed binary open returns null. The XML helpers return
 * false on failure.
 */
using System;
using System.IO;
using DORLANIA.Serialize;
using Xunit;

namespace DORLANIA.Tests
{
    public class SerializeTests
    {
        [Serializable]
        public class Record
        {
            public int Number { get; set; }
            public string Name { get; set; }
        }

        [Fact]
        public void BinaryFileReadsBackAndRefusesBadInput()
        {
            // An empty extension gives a bare temp file name.
            string path = GdiTests.NewPath("");
            Assert.True(SerializedFile.SaveFile(path, new Record { Number = 3, Name = "three" }));
            Record back = (Record)SerializedFile.OpenFile(path);
            Assert.Equal(3, back.Number);
            Assert.Equal("three", back.Name);

            // An empty path or a null object is refused with false.
            Assert.False(SerializedFile.SaveFile("", back));
            Assert.False(SerializedFile.SaveFile(path, null));
            Assert.Null(SerializedFile.OpenFile(GdiTests.NewPath("")));

            File.WriteAllText(path, "not a serialized object");
            // Unreadable contents give null together with exactly one message box, which the ""
            // answer accepts.
            using (DialogAnswers dialogs = new DialogAnswers(""))
            {
                Assert.Null(SerializedFile.OpenFile(path));
                Assert.Single(dialogs.Shown);
            }
        }

        [Fact]
        public void XmlFileReadsBackAndReturnsFalseOnFailure()
        {
            string path = GdiTests.NewPath("");
            Assert.True(SerializedFile.SaveXml(path, new Record { Number = 4, Name = "four" }));
            Record back = (Record)SerializedFile.OpenXml(path, typeof(Record));
            Assert.Equal(4, back.Number);
            Assert.Equal("four", back.Name);

            // The folder in this path does not exist, so saving fails.
            Assert.False(SerializedFile.SaveXml(Path.Combine(GdiTests.NewPath(""), "x.xml"), back));
            // OpenXml returns a boxed false on failure rather than null, which is why false is
            // compared as an object.
            Assert.Equal(false, SerializedFile.OpenXml(GdiTests.NewPath(""), typeof(Record)));
            File.WriteAllText(path, "not xml");
            Assert.Equal(false, SerializedFile.OpenXml(path, typeof(Record)));
        }
    }
}
