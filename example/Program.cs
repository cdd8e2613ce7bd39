/*
 * Creates the Shoulder_with_CrashBarrier subassembly and calls its logical-name, input, output and
 * draw entry points in turn.
 */
namespace Example {
  public static class Program {
    public static void Main() {
      var subassembly = new Autodesk.SubassemblyComposer.CivilRuntime.Shoulder_with_CrashBarrier();
      subassembly.GetLogicalNames();
      subassembly.GetInputParameters();
      subassembly.GetOutputParameters();
      subassembly.Draw();
    }
  }
}
