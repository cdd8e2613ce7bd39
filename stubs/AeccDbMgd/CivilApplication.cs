// Stand-in for Civil 3D's managed API (AeccDbMgd.dll): the active document's corridor state, which prints each error it records.
namespace Autodesk.Civil.ApplicationServices {
  public class CivilApplication {
    public static CivilDocument ActiveDocument { get; } = new CivilDocument();
  }

  public class CivilDocument {
    public Autodesk.Civil.Runtime.CorridorState CorridorState { get; } = new Autodesk.Civil.Runtime.CorridorState();
  }
}

namespace Autodesk.Civil.Runtime {
  public enum CorridorError {
    None = 0
  }

  public enum CorridorErrorLevel {
    Severe = 3
  }

  public class CorridorState {
    public void RecordError(CorridorError error, CorridorErrorLevel errorLevel, string description, string source, bool showInEventViewer) {
      System.Console.WriteLine(errorLevel + " " + error + ": " + description + " (" + source + ")");
    }
  }
}
