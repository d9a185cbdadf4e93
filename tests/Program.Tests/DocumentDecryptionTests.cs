using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;
using PRITENIX;

namespace Program.Tests;

public class DocumentDecryptionTests
{
    [Fact]
    public void SignedNameKeyDecryptsAndUnzipsTheDocument()
    {
        var content = Encoding.UTF8.GetBytes("%PDF-1.4 faktura");
        var zip = new MemoryStream();
        using (var archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
        using (var entry = archive.CreateEntry("a.pdf").Open())
            entry.Write(content);
        var key = RandomNumberGenerator.GetBytes(32);
        using var aes = Aes.Create();
        aes.Key = key;
        var iv = RandomNumberGenerator.GetBytes(16);
        // Layout: 16-byte IV followed by the CBC ciphertext of the zip.
        var encrypted = iv.Concat(aes.EncryptCbc(zip.ToArray(), iv)).ToArray();

        // Underscore-separated fields. OriginalName holds underscores itself, so the fields around
        // it are taken by position. The key travels as lower-case hex in the slot read as SHA256.
        var file = U.ProcessFileName($"ETIKE_moje_nazev_002_{Convert.ToHexString(key).ToLowerInvariant()}_abc123.pdf");

        Assert.Equal(("ETIKE", "moje_nazev", "002", "abc123"), (file.FileType, file.OriginalName, file.Sequence, file.MD5Content));
        Assert.Equal(content, U.UnzipArchive(U.DecryptBytes_AES256(encrypted, U.HexStringToBytes(file.SHA256))));
    }

    [Fact]
    public void WrongKeyFails() =>
        Assert.ThrowsAny<CryptographicException>(() => U.DecryptBytes_AES256(new byte[48], Enumerable.Repeat((byte)1, 32).ToArray()));
}
