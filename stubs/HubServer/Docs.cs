// Stand-in hub for local runs: builds the sample documents (invoice PDF, news PNG) in the format the app downloads.
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;

namespace HubServer;

public static class Docs
{
	/// <summary>Served blob = IV(16) + AES-256-CBC/PKCS7(zip holding one entry); key = SHA-256 of the plain file.</summary>
	public static (string Sha256, string Md5, byte[] Blob) Seal(string entryName, byte[] content)
	{
		var zipMs = new MemoryStream();
		using (var zip = new ZipArchive(zipMs, ZipArchiveMode.Create, true))
		{
			var entry = zip.CreateEntry(entryName);
			entry.LastWriteTime = new DateTimeOffset(2025, 1, 1, 0, 0, 0, TimeSpan.Zero);
			using var s = entry.Open();
			s.Write(content);
		}
		var key = SHA256.HashData(content);
		using var aes = Aes.Create();
		aes.Key = key;
		var iv = MD5.HashData(content);
		// the invoice page reads a blob starting with '{', '<', "PK" or "%PDF" as JSON/HTML/ZIP/PDF, not as IV + cipher
		while (iv[0] is (byte)'{' or (byte)'<' or (byte)'P' or (byte)'%') iv = MD5.HashData(iv);
		byte[] blob = [.. iv, .. aes.EncryptCbc(zipMs.ToArray(), iv, PaddingMode.PKCS7)];
		return (Convert.ToHexStringLower(key), Convert.ToHexStringLower(MD5.HashData(blob)), blob);
	}

	public static byte[] Pdf(IEnumerable<string> lines)
	{
		var text = string.Join("\n", lines.Select((l, i) => $"BT /F1 {(i == 0 ? 18 : 11)} Tf 60 {780 - i * 22} Td ({l.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)")}) Tj ET"));
		string[] objs =
		[
			"<< /Type /Catalog /Pages 2 0 R >>",
			"<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
			"<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 5 0 R >> >> /Contents 4 0 R >>",
			$"<< /Length {Encoding.Latin1.GetByteCount(text)} >>\nstream\n{text}\nendstream",
			"<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>",
		];
		var sb = new StringBuilder("%PDF-1.4\n");
		var offsets = new List<int>();
		for (var i = 0; i < objs.Length; i++) { offsets.Add(Encoding.Latin1.GetByteCount(sb.ToString())); sb.Append($"{i + 1} 0 obj\n{objs[i]}\nendobj\n"); }
		var xref = Encoding.Latin1.GetByteCount(sb.ToString());
		sb.Append($"xref\n0 {objs.Length + 1}\n0000000000 65535 f \n");
		foreach (var o in offsets) sb.Append($"{o:D10} 00000 n \n");
		sb.Append($"trailer\n<< /Size {objs.Length + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
		return Encoding.Latin1.GetBytes(sb.ToString());
	}

	/// <summary>A 175×311 banner: vertical gradient of the colour with a light band.</summary>
	public static byte[] Png(string hexColor)
	{
		const int w = 175, h = 311;
		var c = Convert.FromHexString(hexColor.TrimStart('#'));
		var raw = new MemoryStream();
		for (var y = 0; y < h; y++)
		{
			raw.WriteByte(0);
			var band = y > h * 2 / 5 && y < h * 11 / 20;
			for (var x = 0; x < w; x++)
				foreach (var ch in c)
					raw.WriteByte(band ? (byte)(255 - (255 - ch) / 6) : (byte)(ch * (h - y / 2) / h));
		}
		var z = new MemoryStream();
		using (var zs = new ZLibStream(z, CompressionLevel.Optimal, true)) raw.WriteTo(zs);
		var png = new MemoryStream();
		png.Write([0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A]);
		Chunk(png, "IHDR", [0, 0, 0, w, 0, 0, (byte)(h >> 8), (byte)(h & 0xFF), 8, 2, 0, 0, 0]);
		Chunk(png, "IDAT", z.ToArray());
		Chunk(png, "IEND", []);
		return png.ToArray();
	}

	static void Chunk(Stream s, string type, byte[] data)
	{
		byte[] td = [.. Encoding.ASCII.GetBytes(type), .. data];
		s.Write(BitConverter.GetBytes(System.Buffers.Binary.BinaryPrimitives.ReverseEndianness(data.Length)));
		s.Write(td);
		var crc = 0xFFFFFFFFu;
		foreach (var b in td)
		{
			crc ^= b;
			for (var k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
		}
		s.Write(BitConverter.GetBytes(System.Buffers.Binary.BinaryPrimitives.ReverseEndianness(~crc)));
	}
}
