// Stand-in for Civil 3D's Subassembly Composer runtime: reads the subassembly's name from its definition and reports each call.
namespace Autodesk.SubassemblyComposer.CivilRuntime {
  public class SubassemblyProxy {
    private readonly string _name;

    public SubassemblyProxy(string xamlFile) {
      _name = System.Xml.Linq.XDocument.Load(xamlFile).Root.Attribute(System.Xml.Linq.XName.Get("Class", "http://schemas.microsoft.com/winfx/2006/xaml")).Value;
    }

    public void Draw() {
      Report("Draw");
    }

    public void GetLogicalNames() {
      Report("GetLogicalNames");
    }

    public void GetInputParameters() {
      Report("GetInputParameters");
    }

    public void GetOutputParameters() {
      Report("GetOutputParameters");
    }

    private void Report(string call) {
      System.Console.WriteLine(call + " " + _name);
    }
  }
}
