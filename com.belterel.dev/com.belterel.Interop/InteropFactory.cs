using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace com.belterel.Interop
{
  static class InteropFactory
  {
    public static Impl.BelterelApplication CreateApplication(String path = null)
    {
      if (!IsBelterelRunning() && !String.IsNullOrWhiteSpace(path))
        StartBelterel(path);
      return new Impl.BelterelApplication();
    }

    private static void StartBelterel(String path)
    {
      if (Directory.Exists(path))
      {
        if (!path.EndsWith(Path.DirectorySeparatorChar.ToString()))
          path += Path.DirectorySeparatorChar;
        path += InteropResources.Name_BELTEREL_Executable;
      }
      Process.Start(new ProcessStartInfo(path));
    }

    private static Boolean IsBelterelRunning()
    {
      return Process.GetProcessesByName("BELTEREL").Any(proc => proc.SessionId == Process.GetCurrentProcess().SessionId);
    }
  }
}
