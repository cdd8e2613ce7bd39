/*
 * Forwards four subassembly entry points (logical names, input parameters, output parameters and
 * drawing) by reflection to a proxy object from Subassembly.CivilRuntime.dll, which must sit
 * beside the host executable. The static constructor loads that assembly once, compares its
 * version with this assembly's, binds the four methods and builds the proxy from an XAML file next
 * to this assembly. Each public method checks the shared status. When it is Available, the method
 * invokes its bound proxy method. Otherwise it records a severe corridor error through the Civil
 * 3D CorridorState, which is fetched lazily from AeccDbMgd.dll.
 */
namespace Autodesk.SubassemblyComposer.CivilRuntime {
  public class Shoulder_with_CrashBarrier {
    private static object _subassemblyProxy;

    private static System.Reflection.MethodInfo _DrawMethod;

    private static System.Reflection.MethodInfo _GetLogicalNamesMethod;

    private static System.Reflection.MethodInfo _GetInputParametersMethod;

    private static System.Reflection.MethodInfo _GetOutputParametersMethod;

    /// <summary>
    /// Set only by the static constructor; the bound methods and proxy are used only while this is
    /// Available.
    /// </summary>
    private static SACRuntimeFilesStatus _SACRuntimeFilesStatus;

    /// <summary>
    /// Filled on the first error report, together with _recordErrorMethod and the two integer codes
    /// below, so all four are valid once this is non-null.
    /// </summary>
    private static object _corridorState;

    private static System.Reflection.MethodInfo _recordErrorMethod;

    private static int _corridorError_None;

    private static int _corridorErrorLevel_Severe;

    static Shoulder_with_CrashBarrier() {
      _subassemblyProxy = null;
      _DrawMethod = null;
      _GetLogicalNamesMethod = null;
      _GetInputParametersMethod = null;
      _GetOutputParametersMethod = null;
      _SACRuntimeFilesStatus = SACRuntimeFilesStatus.NotFound;
      _corridorState = null;
      _recordErrorMethod = null;
    
      // The runtime dll is searched beside the host executable, not beside this assembly.
      var runtimePath = System.IO.Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath);
      var runtimeDllPath = System.IO.Path.Combine(runtimePath, "Subassembly.CivilRuntime.dll");

      if (System.IO.File.Exists(runtimeDllPath)) {
        var runtimeAssembly = System.Reflection.Assembly.LoadFrom(runtimeDllPath);
        // Equal or newer runtime versions pass; for example, a runtime at 2.0 against this
        // assembly at 1.5 loads, while 1.0 sets OutDated.
        if (runtimeAssembly.GetName().Version >= System.Reflection.Assembly.GetExecutingAssembly().GetName().Version) {
          // Passing true makes a missing type throw, and an exception escaping a static
          // constructor makes every later use of this class fail with TypeInitializationException.
          var runtimeType = runtimeAssembly.GetType("Autodesk.SubassemblyComposer.CivilRuntime.SubassemblyProxy", true);

          _DrawMethod = runtimeType.GetMethod("Draw");
          _GetLogicalNamesMethod = runtimeType.GetMethod("GetLogicalNames");
          _GetInputParametersMethod = runtimeType.GetMethod("GetInputParameters");
          _GetOutputParametersMethod = runtimeType.GetMethod("GetOutputParameters");

          var xamlFile = GetXamlFile();
          // The proxy receives the XAML path as its only constructor argument.
          _subassemblyProxy = System.Activator.CreateInstance(runtimeType, new object[] { xamlFile });
          _SACRuntimeFilesStatus = SACRuntimeFilesStatus.Available;
        } else {
          _SACRuntimeFilesStatus = SACRuntimeFilesStatus.OutDated;
        }
      } else {
        _SACRuntimeFilesStatus = SACRuntimeFilesStatus.NotFound;
      }
    }

    /// <summary>
    /// Resolves against this assembly's own folder, unlike the runtime dll, which is resolved
    /// against the executable's folder.
    /// </summary>
    private static string GetXamlFile() {
      var scriptPath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
      var xamlFile = System.IO.Path.Combine(scriptPath, "9f475318f8fd47579f081d7cfe501a7a.xaml");

      return xamlFile;
    }

    /// <summary>
    /// Reached only when the status is not Available, so exactly one of the two branches records an
    /// error.
    /// </summary>
    private static void ReportError() {
      if (_corridorState == null)
        InitializeCorridorState();

      if (_SACRuntimeFilesStatus == SACRuntimeFilesStatus.NotFound) {
        _recordErrorMethod.Invoke(_corridorState, new object[] { _corridorError_None, _corridorErrorLevel_Severe, "Subassembly.CivilRuntime.dll is not found.", "Shoulder_with_CrashBarrier", true });
      } else if (_SACRuntimeFilesStatus == SACRuntimeFilesStatus.OutDated) {
        _recordErrorMethod.Invoke(_corridorState, new object[] { _corridorError_None, _corridorErrorLevel_Severe, "Subassembly.CivilRuntime.dll is out of date.", "Shoulder_with_CrashBarrier", true });
      }
    }

    /// <summary>
    /// Reads the static ActiveDocument property and then its CorridorState instance property, then
    /// turns the CorridorError.None and CorridorErrorLevel.Severe enum fields into ints for
    /// RecordError. A missing C3D\AeccDbMgd.dll throws FileNotFoundException, which propagates out
    /// of ReportError to the public caller.
    /// </summary>
    private static void InitializeCorridorState() {
      var executablePath = System.IO.Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath);
      var libPath = System.IO.Path.Combine(executablePath, "C3D", "AeccDbMgd.dll");
      if (System.IO.File.Exists(libPath)) {
        var libraryAssembly =  System.Reflection.Assembly.LoadFrom(libPath);
        var civilApplicationType = libraryAssembly.GetType("Autodesk.Civil.ApplicationServices.CivilApplication");
        var activeDocument = civilApplicationType.InvokeMember("ActiveDocument", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.DeclaredOnly | 
            System.Reflection.BindingFlags.GetProperty | System.Reflection.BindingFlags.Public, null, null, null);

        _corridorState = activeDocument.GetType().InvokeMember("CorridorState", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.DeclaredOnly |
            System.Reflection.BindingFlags.GetProperty | System.Reflection.BindingFlags.Public, null, activeDocument, null);
        _recordErrorMethod = _corridorState.GetType().GetMethod("RecordError");

        var sacErrorType = libraryAssembly.GetType("Autodesk.Civil.Runtime.CorridorError");
        var sacErrorField= sacErrorType.GetField("None");
        _corridorError_None = (int)sacErrorField.GetValue(sacErrorType);

        var sacErrorLevelType = libraryAssembly.GetType("Autodesk.Civil.Runtime.CorridorErrorLevel");
        var sacErrorLevelField = sacErrorLevelType.GetField("Severe");
        _corridorErrorLevel_Severe = (int)sacErrorLevelField.GetValue(sacErrorLevelType);
      } else {
        throw new System.IO.FileNotFoundException("AeccDbMgd.dll is not found.");
      }
    }

    /// <summary>
    /// All four public methods share this pattern: call the bound proxy method with no arguments
    /// and discard any result, or report why the runtime is unusable.
    /// </summary>
    public void GetLogicalNames() {
      if (_SACRuntimeFilesStatus == SACRuntimeFilesStatus.Available) {
        _GetLogicalNamesMethod.Invoke(_subassemblyProxy, null);
      } else {
        ReportError();
      }
    }

    public void GetInputParameters() {
      if (_SACRuntimeFilesStatus == SACRuntimeFilesStatus.Available) {
        _GetInputParametersMethod.Invoke(_subassemblyProxy, null);
      } else {
        ReportError();
      }
    }

    public void GetOutputParameters() {
      if (_SACRuntimeFilesStatus == SACRuntimeFilesStatus.Available) {
        _GetOutputParametersMethod.Invoke(_subassemblyProxy, null);
      } else {
        ReportError();
      }
    }

    public void Draw() {
      if (_SACRuntimeFilesStatus == SACRuntimeFilesStatus.Available) {
        _DrawMethod.Invoke(_subassemblyProxy, null);
      } else {
        ReportError();
      }
    }
  }

  /// <summary>
  /// Available is 0; the static constructor starts from NotFound and switches to Available only
  /// after the proxy is created.
  /// </summary>
  internal enum SACRuntimeFilesStatus {
    Available = 0,
    NotFound,
    OutDated
  }
}
