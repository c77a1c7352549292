// Stand-in for the maker's assert helper (Ixvera.Proglibs.Dus): only the members src/ calls.
using System;
using System.Runtime.CompilerServices;

namespace Ixvera.Proglibs.Dus {
  public static class Dus {
    public static void Assert(bool condition, string message, string module = "",
      [CallerFilePath] string file = "", [CallerLineNumber] int line = 0,
      [CallerMemberName] string function = "")
    {
      if (!condition)
        Fatal(message, module, file, line, function);
    }

    public static void Fatal(string message, string module = "",
      [CallerFilePath] string file = "", [CallerLineNumber] int line = 0,
      [CallerMemberName] string function = "")
    {
      throw new InvalidOperationException(message + " (" + function + ", " + file + ":" + line + ")");
    }
  }
}
