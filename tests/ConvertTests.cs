/*
 * Tests the 8xp-to-binary converter end to end. Make8xp writes a minimal program file into a fresh
 * temporary folder. Run calls MainClass.Main while capturing console output, and the facts check
 * exit codes, written bytes and messages. The last fact reads a file with Program8X.FromStream
 * directly.
 */
using System;
using System.IO;
using System.Text;
using Xunit;

namespace xpconv {
  // One class, so its tests never run beside each other: one of them changes the current folder.
  public class ConvertTests {
    static readonly byte[] Code = { 0x21, 0x00, 0x00, 0xC9, 0x01, 0x02, 0x03 };

    /// <summary>
    /// Lays out a .8xp file: name at 0x3C, stored size at 0x46, token count at 0x48,
    /// the AsmPrgm token at 0x4A, the code at 0x4C, then a 2-byte checksum.
    /// </summary>
    static string Make8xp (string Name) {
      // Header up to 0x4C, then the code, then 2 checksum bytes: 0x4E + 7 = 85 bytes here.
      byte[] file = new byte[0x4E + Code.Length];
      Encoding.ASCII.GetBytes (Name).CopyTo (file, 0x3C);
      // Stored size covers the code plus the 2-byte token and the 2-byte count: 7 + 4 = 11. It is
      // written as a single byte, so the code must stay short.
      file[0x46] = (byte)(Code.Length + 4);
      file[0x48] = (byte)(Code.Length + 2);
      file[0x4A] = 0xBB;
      file[0x4B] = 0x6D;
      Code.CopyTo (file, 0x4C);
      // The checksum is filled with 0xFF rather than computed.
      file[^2] = file[^1] = 0xFF;
      // Each call gets its own temporary folder, so outputs from different tests never collide.
      string path = Path.Combine (Directory.CreateTempSubdirectory ().FullName, "in.8xp");
      File.WriteAllBytes (path, file);
      return path;
    }

    static (int, string) Run (params string[] Args) {
      StringWriter output = new StringWriter ();
      Console.SetOut (output);
      return (MainClass.Main (Args), output.ToString ());
    }

    [Fact]
    public void ConvertsToNamedOutputAndToItsOwnPath () {
      string infile = Make8xp ("HELLO");
      string outfile = Path.Combine (Path.GetDirectoryName (infile), "out.bin");
      Assert.Equal (0, Run (infile, outfile).Item1);
      Assert.Equal (Code, File.ReadAllBytes (outfile));
      // Converting onto the input path replaces the file with just the code bytes.
      Assert.Equal (0, Run (infile, infile).Item1);
      Assert.Equal (Code, File.ReadAllBytes (infile));
    }

    [Fact]
    public void ConvertsToOutputNamedAfterProgramWithoutPadding () {
      // The expected output name has the '[' turned into '#' and none of the name field's zero
      // padding.
      string infile = Make8xp ("A[B");
      // With no output argument, the output name is relative, so it lands in the current folder.
      Directory.SetCurrentDirectory (Path.GetDirectoryName (infile));
      Assert.Equal (0, Run (infile).Item1);
      Assert.Equal (Code, File.ReadAllBytes ("A#B.bin"));
    }

    [Fact]
    public void WrongArgumentCountIsUsageError () {
      foreach (string[] args in new[] { new string[0], new[] { "a", "b", "c" } }) {
        (int code, string output) = Run (args);
        Assert.Equal (-1, code);
        // The message's own line break is "\r\n" on every platform; only the final one follows
        // Environment.NewLine.
        Assert.Equal ("Error: Invalid # of args!\r\nSyntax: 8xpconv <infile> [outfile]" + Environment.NewLine, output);
      }
    }

    [Fact]
    public void UnreadableInputIsFailure () {
      (int code, string output) = Run (Path.Combine (Path.GetTempPath (), "missing", "none.8xp"));
      Assert.Equal (-2, code);
      Assert.StartsWith ("Error: Could not find a part of the path", output);
      Assert.Contains ("at xpconv.MainClass.Main", output);
    }

    [Fact]
    public void FromStreamReadsNameAndCode () {
      using FileStream stream = File.OpenRead (Make8xp ("HELLO"));
      Program8X program = Program8X.FromStream (stream);
      Assert.Equal ("HELLO", program.Filename);
      Assert.Equal (Code, program.Data);
    }
  }
}
