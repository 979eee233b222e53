using System;
using System.IO;
using System.Text;

namespace xpconv {
  public class Program8X {
    public string Filename { get; set; }
    public byte[] Data { get; set; }

    public Program8X (string Filename, byte[] Data) {
      this.Filename = Filename;
      this.Data = Data;
    }

    public static Program8X FromStream (Stream stream) {
      byte[] filename = new byte[8];
      byte[] filesize = new byte[2];

      // The name is the 8 bytes at 0x3C, read as ASCII without its trailing zero padding.
      stream.Position = 0x3C;
      stream.Read (filename, 0, 8);
      string my_filename = Encoding.ASCII.GetString (filename).TrimEnd ('\0');

      stream.Position = 0x46;
      stream.Read (filesize, 0, 2);
      // Stored size minus the 2-byte token count; the code is 2 bytes fewer, past the AsmPrgm token.
      int my_length = BitConverter.ToUInt16 (filesize, 0) - 0x2;

      stream.Position = 0x4C;
      byte[] file_contents = new byte[my_length - 2];
      stream.Read (file_contents, 0, my_length - 2);

      return new Program8X (my_filename, file_contents);
    }
  }
}
