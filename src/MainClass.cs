using System;
using System.IO;

namespace xpconv {
  class MainClass {
    /// <param name="args">
    /// 8xpconv [input.8xp] [output_filename]
    /// If the output path isn't specified, albeit in error, it
    /// will be assumed to be the Filename field, and written as
    /// such.
    /// </param>
    public static int Main (string[] args) {
      // Only an input path and an optional output path are accepted.
      if ((args.Length < 1) || (args.Length > 2)) {
        Console.WriteLine (
            "Error: Invalid # of args!\r\n" +
            "Syntax: 8xpconv <infile> [outfile]"
        );
        // Usage errors return -1 and any exception returns -2, so callers can tell them apart.
        return -1;
      } else {
        try {
          using FileStream fs = File.OpenRead (args[0]);
          Program8X progfile = Program8X.FromStream (fs);
          // The input is closed before writing, so the same path can also be given as the output.
          fs.Close();

          string NewFileName = "";
          if (args.Length == 1) {
            // Every disallowed character becomes '#', so a name such as "A.B" is written as
            // "A#B.bin".
            NewFileName = NormalizeFilename (progfile.Filename) + ".bin";
          } else {
            NewFileName = args[1];
          }
          File.WriteAllBytes (NewFileName, progfile.Data);

          return 0;
        } catch (Exception E) {
          Console.WriteLine (
              $"Error: {E.Message}\r\n{E.StackTrace}"
          );
          return -2;
        }
      }
    }

    /// <summary>
    /// Trim all bad characters from the filename.
    /// </summary>
    /// <param name="Filename">The filename to trim.</param>
    static string NormalizeFilename (string Filename) {
      string new_filename = "";

      foreach (char ch in Filename) {
        if (char.IsLetterOrDigit (ch) ||
            char.IsWhiteSpace (ch) ||
            char.IsSeparator (ch)) {
          new_filename += ch.ToString();
        } else {
          // Characters are replaced rather than dropped, so the result keeps the name's length.
          new_filename += "#";
        }
      }

      return new_filename;
    }
  }
}
