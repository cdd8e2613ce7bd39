/*
 * Runs the built example as a separate mono process and compares its whole console output. One
 * test expects each of the four calls to be reported with the subassembly name. The other copies
 * the example into a fresh folder without a usable runtime and expects one severe error line per
 * call.
 */
namespace Tests {
  public class ShoulderWithCrashBarrierTests {
    private static readonly string _host = System.AppDomain.CurrentDomain.BaseDirectory;

    private static string RunExample(string folder) {
      // Standard output can only be redirected with UseShellExecute off, and it is read to the end
      // before WaitForExit so a full pipe cannot stall the child.
      var start = new System.Diagnostics.ProcessStartInfo("mono", "Example.exe") { WorkingDirectory = folder, RedirectStandardOutput = true, UseShellExecute = false };
      using (var process = System.Diagnostics.Process.Start(start)) {
        var output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        return output;
      }
    }

    [Xunit.Fact]
    public void EachCallReachesTheRuntimeWithTheDefinition() {
      Xunit.Assert.Equal("GetLogicalNames Shoulder_with_CrashBarrier\nGetInputParameters Shoulder_with_CrashBarrier\nGetOutputParameters Shoulder_with_CrashBarrier\nDraw Shoulder_with_CrashBarrier\n", RunExample(_host));
    }

    [Xunit.Theory]
    [Xunit.InlineData(false, "not found")]
    [Xunit.InlineData(true, "out of date")]
    public void WithoutAUsableRuntimeEachCallRecordsASevereError(bool outDated, string says) {
      // A GUID-named folder holds only the copied files, so Subassembly.CivilRuntime.dll is absent
      // unless emitted below.
      var folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), System.Guid.NewGuid().ToString());
      System.IO.Directory.CreateDirectory(System.IO.Path.Combine(folder, "C3D"));
      foreach (var file in new[] { "Example.exe", "Shoulder_with_CrashBarrier.dll", "C3D/AeccDbMgd.dll" })
        System.IO.File.Copy(System.IO.Path.Combine(_host, file), System.IO.Path.Combine(folder, file));
      if (outDated) {
        // An empty assembly with the runtime's name but version 0.1 gives the out-of-date case.
        var name = new System.Reflection.AssemblyName("Subassembly.CivilRuntime") { Version = new System.Version(0, 1) };
        var builder = System.AppDomain.CurrentDomain.DefineDynamicAssembly(name, System.Reflection.Emit.AssemblyBuilderAccess.Save, folder);
        builder.DefineDynamicModule(name.Name, "Subassembly.CivilRuntime.dll");
        builder.Save("Subassembly.CivilRuntime.dll");
      }
      var line = "Severe None: Subassembly.CivilRuntime.dll is " + says + ". (Shoulder_with_CrashBarrier)\n";
      var output = RunExample(folder);
      System.IO.Directory.Delete(folder, true);
      // Four identical lines, one for each call made in Main.
      Xunit.Assert.Equal(line + line + line + line, output);
    }
  }
}
