/*
 * Tests the file helpers against real files in a per-instance temp folder. The constructor writes
 * a text file and a 9000-byte binary in a subfolder, and Dispose clears file attributes before
 * deleting the tree. Zip tests round-trip folders and single files, with and without passwords,
 * and check that an entry named ../x.txt is refused or skipped. Other tests cover file-type
 * detection, plot parsing, transforming and rendering, pixel recolouring, and RSA encryption and
 * signing.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using Common.RSA;
using Common.UIFrame.Utils;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;
using SharpZip = Common.UIFrame.Utils.ZipHelper;

namespace Common.Tests
{
    /// <summary>
    /// ZipFileManager, compress, FileType, PltHelper2/PltImageHelper, imgHelper and RSAHelper. Each test works in its own temp folder.
    /// </summary>
    public class FilesTests : IDisposable
    {
        /// <summary>
        /// A new GUID for each test class instance keeps tests from sharing files.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "FilesTests_" + Guid.NewGuid().ToString("N"));

        public FilesTests()
        {
            Directory.CreateDirectory(Path.Combine(this.dir, "data", "sub"));
            File.WriteAllText(Path.Combine(this.dir, "data", "a.txt"), "alpha");
            // Each byte is i * 7 truncated to a byte, giving a 9000-byte pattern whose MD5 checks
            // round trips.
            File.WriteAllBytes(Path.Combine(this.dir, "data", "sub", "b.bin"), Enumerable.Range(0, 9000).Select(i => (byte)(i * 7)).ToArray());
        }

        public void Dispose()
        {
            foreach (var file in Directory.GetFiles(this.dir, "*", SearchOption.AllDirectories))
            {
                // Read-only files would make the recursive Directory.Delete fail, so attributes
                // are reset first.
                File.SetAttributes(file, FileAttributes.Normal);
            }
            Directory.Delete(this.dir, true);
        }

        private string P(params string[] parts)
        {
            return Path.Combine(new[] { this.dir }.Concat(parts).ToArray());
        }

        private string Md5(params string[] parts)
        {
            return ZipFileManager.GetMd5(File.ReadAllBytes(this.P(parts)));
        }

        /// <summary>An archive with one entry of the given name, written with SharpZipLib.</summary>
        private string EvilZip(string entryName)
        {
            var path = this.P("evil.zip");
            using (var zip = new ZipOutputStream(File.Create(path)))
            {
                // An entry name with ../ would land outside the extraction folder if written as it
                // stands.
                zip.PutNextEntry(new ZipEntry(entryName));
                zip.Write(new byte[] { 1, 2, 3 }, 0, 3);
            }
            return path;
        }

        [Fact]
        public void ZipFileManagerZipsAndUnzipsFoldersAndFiles()
        {
            Assert.True(ZipFileManager.Zip(this.P("data"), this.P("d.zip")));
            // Zipping a folder keeps the folder name as the top entry, so files come back under
            // out1/data.
            Assert.True(ZipFileManager.UnZip(File.ReadAllBytes(this.P("d.zip")), this.P("out1"), null));
            Assert.Equal(this.Md5("data", "a.txt"), this.Md5("out1", "data", "a.txt"));
            Assert.Equal(this.Md5("data", "sub", "b.bin"), this.Md5("out1", "data", "sub", "b.bin"));

            Assert.True(ZipFileManager.Zip(this.P("data", "sub", "b.bin"), this.P("f.zip"), "secret"));
            Assert.True(ZipFileManager.UnZip(this.P("f.zip"), this.P("out2"), "secret"));
            // A single zipped file is stored under its name alone, without its folders.
            Assert.Equal(this.Md5("data", "sub", "b.bin"), this.Md5("out2", "b.bin"));
            Assert.True(ZipFileManager.ZipDirectory(this.P("data"), this.P("p.zip"), "secret"));
            // A wrong password throws instead of returning false.
            Assert.ThrowsAny<Exception>(() => ZipFileManager.UnZip(this.P("p.zip"), this.P("bad"), "wrong"));
            Assert.True(ZipFileManager.UnZip(File.ReadAllBytes(this.P("p.zip")), this.P("out3"), "secret"));
            Assert.Equal(this.Md5("data", "a.txt"), this.Md5("out3", "data", "a.txt"));

            // A missing source gives false instead of an exception.
            Assert.False(ZipFileManager.ZipFile(this.P("missing"), this.P("m.zip")));
            // Extracted into out4, the entry would resolve to P("x.txt"); UnZip throws
            // IOException, and that file never appears.
            Assert.Throws<IOException>(() => ZipFileManager.UnZip(this.EvilZip("../x.txt"), this.P("out4")));
            Assert.False(File.Exists(this.P("x.txt")));
        }

        [Fact]
        public void DotNetZipCompressUnpacksAndRefusesEscapingEntries()
        {
            ZipFileManager.ZipDirectory(this.P("data"), this.P("p.zip"), "secret");
            var unpacker = new Common.compress();
            // A missing archive returns false.
            Assert.False(unpacker.Unpack(this.P("none.zip"), this.P("out")));
            Assert.True(unpacker.Unpack(this.P("p.zip"), this.P("out"), "secret"));
            Assert.Equal(this.Md5("data", "sub", "b.bin"), this.Md5("out", "data", "sub", "b.bin"));

            Assert.Throws<IOException>(() => unpacker.Unpack(this.EvilZip("../x.txt"), this.P("out")));
            Assert.False(File.Exists(this.P("x.txt")));
            // The fourth argument picks a zero-based match: 1 replaces the second digit, 2.
            Assert.Equal("a1bXc3", Common.compress.Replace("a1b2c3", @"\d", "X", 1));
        }

        private sealed class Unseekable : MemoryStream
        {
            public override bool CanSeek => false;
        }

        [Fact]
        public void SharpZipLibCompressReportsProgressAndSkipsEscapingEntries()
        {
            ZipFileManager.ZipDirectory(this.P("data"), this.P("p.zip"), "secret");
            var unpacker = new SharpZip.compress();
            var progress = new List<double>();
            var over = 0;
            // Progress values and completion calls are recorded; a full unpack ends at 1024 * 1024
            // and calls overD once.
            unpacker.UpNumObj = (index, num) => progress.Add(num);
            unpacker.overD = () => over++;
            Assert.True(unpacker.Unpack(this.P("p.zip"), this.P("out"), "secret"));
            Assert.Equal(this.Md5("data", "sub", "b.bin"), this.Md5("out", "data", "sub", "b.bin"));
            Assert.Equal(1, over);
            Assert.Equal(1024 * 1024, progress.Last());
            // A wrong password returns false without calling overD again.
            Assert.False(unpacker.Unpack(this.P("p.zip"), this.P("bad"), "wrong"));
            Assert.Equal(1, over);

            // This unpacker skips the escaping entry yet reports success.
            Assert.True(unpacker.Unpack(this.EvilZip("../x.txt"), this.P("out")));
            Assert.False(File.Exists(this.P("x.txt")));
            Assert.Equal("a-b-+c", SharpZip.compress.Replace("a-b-c", "-", "+", 2));

            // Sizes in a trailing data descriptor, as a zip written to an unseekable stream has them.
            var streamed = new Unseekable();
            using (var zip = new ZipOutputStream(streamed))
            {
                zip.PutNextEntry(new ZipEntry("s.txt"));
                zip.Write(Encoding.ASCII.GetBytes("streamed"), 0, 8);
            }
            File.WriteAllBytes(this.P("s.zip"), streamed.ToArray());
            // Entries whose sizes follow their data still unpack.
            Assert.True(unpacker.Unpack(this.P("s.zip"), this.P("out"), null));
            Assert.Equal("streamed", File.ReadAllText(this.P("out", "s.txt")));
        }

        [Fact]
        public void FileTypesNameFilesByTheirFirstTwoBytes()
        {
            // Each sample holds only a file's leading bytes, which is all the detection reads.
            var cases = new Dictionary<string, byte[]>
            {
                { "png", new byte[] { 137, 80, 78, 71 } },
                { "gif", Encoding.ASCII.GetBytes("GIF89a") },
                { "zip", new byte[] { 80, 75, 3, 4 } },
            };
            foreach (var c in cases)
            {
                var path = this.P("f." + c.Key);
                File.WriteAllBytes(path, c.Value);
                Assert.Equal(c.Key, FileType.GetFileType(path));
                Assert.Equal(c.Key, SharpZip.FileType.GetFileType(path));
            }
            File.WriteAllBytes(this.P("other"), new byte[] { 1, 23 });
            Assert.Equal("", FileType.GetFileType(this.P("other")));
            // For unknown bytes one helper returns empty, while the SharpZip helper joins the two
            // byte values as decimal text: 1 and 23 give 123.
            Assert.Equal("123", SharpZip.FileType.GetFileType(this.P("other")));
            // The file is held open with read sharing, and detection can still read it.
            using (new FileStream(this.P("f.png"), FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                Assert.Equal("png", FileType.GetFileType(this.P("f.png")));
            }
            // A one-byte file or a blank path gives empty; an empty file makes the SharpZip helper
            // throw ArgumentException.
            File.WriteAllBytes(this.P("short"), new byte[] { 66 });
            Assert.Equal("", FileType.GetFileType(this.P("short")));
            Assert.Equal("", FileType.GetFileType(" "));
            File.WriteAllBytes(this.P("empty"), new byte[0]);
            Assert.Throws<ArgumentException>(() => SharpZip.FileType.GetFileType(this.P("empty")));
        }

        /// <summary>
        /// Four plot lines sit between a header and a closing colour record; each line's X/Y pairs
        /// are one graph's points.
        /// </summary>
        private const string Plot = "IN;SP1;TP;\n"
            + "[ {0 0 0}{0 0 }X10Y10X20Y10X20Y30 {0 0 0}{0 0 }\n"
            + "[ {0 0 0}{0 0 }X12Y12X15Y15 {0 0 0}{0 0 }\n"
            + "[ {0 0 0}{0 0 }X30Y40X31Y41 {0 0 0}{0 0 }\n"
            + "[ {0 0 0}{0 0 }X11Y11X14Y13 {0 0 0}{0 0 }\n"
            + "[ {255 255 255}{0 0 0}{98 98 98 }PU;";

        [Fact]
        public void PltHelperParsesTransformsAndDrawsPlots()
        {
            var graphs = PltHelper2.GetGraphs(Encoding.UTF8.GetBytes(Plot));
            Assert.Equal(new[] { 0, 1, 2, 3 }, graphs.Select(g => g.Id));
            Assert.Equal(new[] { 0, 1, 2, 3 }, graphs.Select(g => g.Pid));
            // Without the flag each graph is its own parent; with it, graphs 1 and 3 take the Pids
            // 0 and 2.
            Assert.Equal(new[] { 0, 0, 2, 2 }, PltHelper2.GetGraphs(Plot, true).Select(g => g.Pid));
            Assert.Equal(new[] { new Point(10, 10), new Point(20, 10), new Point(20, 30) }, graphs[0].Points);

            var content = PltHelper2.GetContent(graphs);
            Assert.StartsWith("[ {0 0 0}{0 0 }X10Y10X20Y10X20Y30 {0 0 0}{0 0 }\n[", content);
            // GetContent writes only the graph lines, so a header and closing record are added
            // before parsing again.
            var again = PltHelper2.GetGraphs("TP;\n" + content + "[ {255 255 255}{0 0 0}{98 98 98 }");
            Assert.Equal(graphs.SelectMany(g => g.Points), again.SelectMany(g => g.Points));
            // The bound spans x from 10 to 31 and y from 10 to 41, so it is 22 by 32, counting
            // both ends.
            Assert.Equal(new Rectangle(10, 10, 22, 32), PltHelper2.GetBound(Encoding.UTF8.GetBytes(Plot)));

            var points = graphs[0].Points;
            Assert.True(PltHelper2.PointContains(new Point(20, 10), points));
            // MirroringX flips x within the points' own range, 10 to 20, changing the list in
            // place.
            PltHelper2.MirroringX(points);
            Assert.Equal(new[] { new Point(20, 10), new Point(10, 10), new Point(10, 30) }, points);
            // MirroringY does the same for y over 10 to 30.
            PltHelper2.MirroringY(points);
            Assert.Equal(new[] { new Point(20, 30), new Point(10, 30), new Point(10, 10) }, points);
            // The offsets round to 0 and 2, and the first point moves there, shifting the rest by
            // (-20, -28).
            PltHelper2.MoveToXY(points, 0.4, 1.6);
            Assert.Equal(new[] { new Point(0, 2), new Point(-10, 2), new Point(-10, -18) }, points);
            var line = new List<Point> { new Point(10, 10), new Point(20, 10) };
            // Rotating by 90 turns the line about its centre, (15, 10), so the horizontal line
            // becomes vertical.
            PltHelper2.Rotate(line, 90);
            Assert.Equal(new[] { new Point(15, 5), new Point(15, 15) }, line);
            // About the origin, -90 maps (x, y) to (y, -x): (15, 5) becomes (5, -15).
            PltHelper2.Rotate(line, -90, PltRotateType.Origin);
            Assert.Equal(new[] { new Point(5, -15), new Point(15, -15) }, line);

            using (var image = Image.FromStream(new MemoryStream(PltHelper2.GetImage(Plot))))
            {
                Assert.Equal(ImageFormat.Jpeg.Guid, image.RawFormat.Guid);
                // GetImage renders a JPEG at the bound's size, 22 by 32.
                Assert.Equal(new Size(22, 32), image.Size);
            }
            var data = Encoding.UTF8.GetBytes(content);
            using (var image = Image.FromStream(new MemoryStream(PltImageHelper.Generate(data, null, 40, 30))))
            {
                Assert.Equal(new Size(40, 30), image.Size);
            }
            using (var image = Image.FromStream(new MemoryStream(PltImageHelper.Thumbnail(data, 10, 10))))
            {
                Assert.Equal(new Size(10, 10), image.Size);
            }
            // Lower quality yields a smaller JPEG.
            Assert.True(PltImageHelper.Thumbnail(data, quality: 10).Length < PltImageHelper.Thumbnail(data, quality: 100).Length);
            // Without a width and height, Generate returns the very array it was given.
            Assert.Same(data, PltImageHelper.Generate(data, null));
        }

        [Fact]
        public void SetImageColorAllRecoloursSimilarPixelsOnly()
        {
            var source = new Bitmap(2, 2);
            source.SetPixel(0, 0, Color.FromArgb(250, 10, 5));
            source.SetPixel(1, 0, Color.FromArgb(200, 10, 5));
            source.SetPixel(0, 1, Color.Blue);
            source.SetPixel(1, 1, Color.FromArgb(128, 255, 0, 0));
            // With tolerance 20, (250,10,5) counts as red and becomes lime, (200,10,5) is left as
            // it is, blue is untouched, and the half-transparent red keeps its alpha of 128.
            using (var result = (Bitmap)imgHelper.SetImageColorAll(source, Color.Red, Color.Lime, 20))
            {
                Assert.Equal(Color.Lime.ToArgb(), result.GetPixel(0, 0).ToArgb());
                Assert.Equal(Color.FromArgb(200, 10, 5).ToArgb(), result.GetPixel(1, 0).ToArgb());
                Assert.Equal(Color.Blue.ToArgb(), result.GetPixel(0, 1).ToArgb());
                Assert.Equal(Color.FromArgb(128, 0, 255, 0).ToArgb(), result.GetPixel(1, 1).ToArgb());
            }
        }

        [Fact]
        public void RsaHelperEncryptsDecryptsAndSigns()
        {
            var pair = RSAHelper.Code();
            // Code returns the public key as Key and the private key, the only one with a D
            // element, as Value.
            Assert.DoesNotContain("<D>", pair.Key);
            Assert.Contains("<D>", pair.Value);
            Assert.Equal("hello 你好", RSAHelper.Decrypt(RSAHelper.Encrypt("hello 你好", pair.Key), pair.Value));
            // RSAHelper.PrivateKey serves for both encrypting and decrypting.
            Assert.Equal("x", RSAHelper.Decrypt(RSAHelper.Encrypt("x", RSAHelper.PrivateKey), RSAHelper.PrivateKey));

            var data = Enumerable.Range(0, 300).Select(i => (byte)i).ToArray();
            var blocks = Convert.FromBase64String(RSAHelper.Encrypt(data, pair.Key));
            // 300 bytes need three blocks of at most 117 bytes, each giving 128 bytes of
            // ciphertext, so 384 bytes in total.
            Assert.Equal(3 * 128, blocks.Length);
            var rsa = RSAHelper.XmlPrivateKey(pair.Value);
            // Each 128-byte block decrypts on its own, and the plain blocks joined in order equal
            // the input.
            var plain = Enumerable.Range(0, 3).SelectMany(i => rsa.Decrypt(blocks.Skip(i * 128).Take(128).ToArray()));
            Assert.Equal(data, plain);
            // An empty key throws a plain Exception.
            Assert.Throws<Exception>(() => RSAHelper.Encrypt(data, ""));

            // PrivateKeyEncrypt signs: the result verifies as a SHA-256 signature under the public
            // key and fails for changed text.
            var signature = Convert.FromBase64String(RSAHelper.PrivateKeyEncrypt("text", pair.Value));
            using (var verifier = new System.Security.Cryptography.RSACryptoServiceProvider())
            {
                verifier.FromXmlString(pair.Key);
                Assert.True(verifier.VerifyData(Encoding.UTF8.GetBytes("text"), "SHA256", signature));
                Assert.False(verifier.VerifyData(Encoding.UTF8.GetBytes("texT"), "SHA256", signature));
            }
            // A blank key throws.
            Assert.Throws<Exception>(() => RSAHelper.PrivateKeyEncrypt("text", " "));
        }
    }
}
