using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

public class BuildSettings : ScriptableObject {
  /// <summary>
  /// Класс описывает элементы.
  /// </summary>
  [Serializable]
  public class Item {
    [SerializeField]
    private string _name;
    [SerializeField]
    private bool _carAmbient = true;
    [SerializeField]
    private bool _staticScene = true;
    [SerializeField]
    private bool _splines = true;
    [SerializeField]
    private bool _impostors = true;
    [SerializeField]
    private bool _enabled = true;

    /// <summary>
    /// Имя элемента
    /// </summary>
    public string Name {
      get { return _name; }
      set { _name = value; }
    }

    /// <summary>
    /// Элемент включен или нет
    /// </summary>
    public bool Enabled {
      get { return _enabled; }
      set { _enabled = value; }
    }

    /// <summary>
    /// Флаг CarAmbient элемента.
    /// </summary>
    public bool CarAmbient {
      get { return _carAmbient; }
      set { _carAmbient = value; }
    }

    /// <summary>
    /// Флаг StaticScene элемента.
    /// </summary>
    public bool StaticScene {
      get { return _staticScene; }
      set { _staticScene = value; }
    }

    /// <summary>
    /// Флаг Splines элемента.
    /// </summary>
    public bool Splines {
      get { return _splines; }
      set { _splines = value; }
    }

    /// <summary>
    /// Флаг Impostors элемента.
    /// </summary>
    public bool Impostors {
      get { return _impostors; }
      set { _impostors = value; }
    }
  }

  /// <summary>
  /// Класс описывает элементы в папке ассетов.
  /// </summary>
  [Serializable]
  public class Scene : Item {
    [SerializeField]
    private string _path;
    [SerializeField]
    private int _carAmbientBuildHash;
    [SerializeField]
    private int _staticSceneBuildHash;
    [SerializeField]
    private int _splinesSceneBuildHash;
    [SerializeField]
    private int _atlasGroup;
    [SerializeField]
    private bool _hidden;

    /// <summary>
    /// Путь к ресурсу активов Для выполнения Построение сцены.
    /// </summary>
    public string Path {
      get { return _path; }
      set {
        _path = value;
        // Name always follows the file name, e.g. "Assets/Scenes/Build/City/Day.unity" gives
        // "Day".
        Name = System.IO.Path.GetFileNameWithoutExtension(_path);
      }
    }

    /// <summary>
    /// Хеш последней сборки CarAmbient.
    /// </summary>
    public int CarAmbientBuildHash {
      get { return _carAmbientBuildHash; }
      set { _carAmbientBuildHash = value; }
    }

    /// <summary>
    /// Хеш последней сборки StaticScene.
    /// </summary>
    public int StaticSceneBuildHash {
      get { return _staticSceneBuildHash; }
      set { _staticSceneBuildHash = value; }
    }

    /// <summary>
    /// Хеш последней сборки сцены со сплайнами.
    /// </summary>
    public int SplinesSceneBuildHash {
      get { return _splinesSceneBuildHash; }
      set { _splinesSceneBuildHash = value; }
    }

    /// <summary>
    /// Группа атласа
    /// </summary>
    public int AtlasGroup {
      get { return _atlasGroup; }
      set { _atlasGroup = value; }
    }

    /// <summary>
    /// flag видимости сцены
    /// </summary>
    public bool Hidden {
      get { return _hidden; }
      set { _hidden = value; }
    }

    /// <summary>
    /// Результат Построение сцены
    /// </summary>
    public BuildResult BuildResult {
      get; set;
    }

    /// <summary>
    /// Сцена Builded
    /// </summary>
    public bool Buld {
      get; set;
    }

    /// <summary>
    /// Сбрасывает хеши сборки для выбранных типов сборки
    /// </summary>
    /// <param name="buildType">Типы сборки</param>
    public void MarkRebuild(BuildType buildType) {
      // A zero hash marks that build type as needing a rebuild; the Player flag resets the splines
      // hash.
      if((buildType & BuildType.CarAmbient) != 0) {
        CarAmbientBuildHash = 0;
      }
      if((buildType & BuildType.StaticScene) != 0) {
        StaticSceneBuildHash = 0;
      }
      if((buildType & BuildType.Player) != 0) {
        SplinesSceneBuildHash = 0;
      }
    }
  }

  /// <summary>
  ///  Класс группы сцен
  /// </summary>
  [Serializable]
  public class Group : Item {
    [SerializeField]
    private bool _fold;
    [SerializeField]
    private bool _carAmbientPrev = true;
    [SerializeField]
    private bool _staticScenePrev = true;
    [SerializeField]
    private bool _splinesPrev = true;
    [SerializeField]
    private bool _impostorsPrev = true;
    [SerializeField]
    private bool _enabledPrev = true;

    /// <summary>
    /// Not serialized, so group contents are empty after loading until Reload fills them again.
    /// </summary>
    private List<Scene> _scenes = new List<Scene>();

    /// <summary>
    /// Флаг Fold группы
    /// </summary>
    public bool Fold {
      get { return _fold; }
      set { _fold = value; }
    }

    public bool CarAmbientPrev {
      get { return _carAmbientPrev; }
      set { _carAmbientPrev = value; }
    }

    public bool StaticScenePrev {
      get { return _staticScenePrev; }
      set { _staticScenePrev = value; }
    }

    public bool SplinesPrev {
      get { return _splinesPrev; }
      set { _splinesPrev = value; }
    }

    public bool ImpostorsPrev {
      get { return _impostorsPrev; }
      set { _impostorsPrev = value; }
    }

    public bool EnabledPrev {
      get { return _enabledPrev; }
      set { _enabledPrev = value; }
    }

    public List<Scene> Scenes {
      get { return _scenes; }
      set { _scenes = value; }
    }
  }

  /// <summary>
  /// Запись журнала сборки.
  /// </summary>
  [Serializable]
  public class LogEntry {
    /// <summary>
    /// Тип сообщения Сообщений, предупреждений, ошибок.
    /// </summary>
    public enum Type {
      Message, // Enum сообщения
      Warning, // Enum предупреждения
      Error, // Enum ошибки
    }

    [SerializeField]
    private string _message;
    [SerializeField]
    private Type _type;
    [SerializeField]
    private string _stackTrace;
    [SerializeField]
    private bool _fold;

    /// <summary>
    /// Текст сообщения
    /// </summary>
    public string Message {
      get { return _message; }
      set { _message = value; }
    }


    /// <summary>
    /// Тип сообщения
    /// </summary>
    public Type MessageType {
      get { return _type; }
      set { _type = value; }
    }

    /// <summary>
    /// Стек вызова для исключения
    /// </summary>
    public string StackTrace {
      get { return _stackTrace; }
      set { _stackTrace = value; }
    }

    /// <summary>
    /// Флаг для элемента в окна регистратора
    /// </summary>
    public bool Fold {
      get { return _fold; }
      set { _fold = value; }
    }
  }

  /// <summary>
  /// Названия версий сборки
  /// </summary>
  public static string[] Versions = new string[] {
    "Generic",
    "Tegra",
    "PowerVR",
    "Adreno",
    "GLES 2.0",
    "GLES 3.0",
    "Mali-T602",
  };

  /// <summary>
  /// Коды версии
  /// </summary>
  public static int[] VersionCodes = new int[] {
    500000,
    300000,
    400000,
    500000,
    100000,
    200000,
    600000,
  };

  /// <summary>
  /// Дефайны версий
  /// </summary>
  public static string[] TargetDefines = new string[] {
    "BUILD_GENERIC",
    "BUILD_TEGRA",
    "BUILD_POWER_VR",
    "BUILD_ADRENO",
    "BUILD_GLES_2_0",
    "BUILD_GLES_3_0",
    "BUILD_MALI_T602",
  };

  /// <summary>
  /// Файл, где размещаются настройки сборки.
  /// </summary>
  public const string SettingsFile = "Assets/Scripts/Build/Settings/BuildSettings.asset";
  /// <summary>
  /// Папка, где размещаются сцены для сборки.
  /// </summary>
  public const string ScenesPath = "/Scenes/Build/";
  /// <summary>
  /// Путь в ассетах, где размещаются сцены для сборки.
  /// </summary>
  public const string BuildScenesPath = "Assets/Scenes/Build/";
  /// <summary>
  /// Имя по умолчанию
  /// </summary>
  public const string DefaultName = "build";
  /// <summary>
  /// Nothing in this class assigns it, so Instance is null until set elsewhere.
  /// </summary>
  private static BuildSettings _settings;

  public BuildSettings() {
  }

  /// <summary>
  /// Настройки экземпляра сборки
  /// </summary>
  public static BuildSettings Instance {
    get {
      return _settings;
    }
  }

  /// <summary>
  /// Записи журнала, сделанные в процессе сборки.
  /// </summary>
  [SerializeField]
  private List<LogEntry> _logEntries = new List<LogEntry>();

  /// <summary>
  /// Файл сборки.
  /// </summary>
  [SerializeField]
  private string _file;
  /// <summary>
  /// Флаг пересборки.
  /// </summary>
  [SerializeField]
  private bool _rebuild;
  /// <summary>
  /// Отладочная (development) сборка.
  /// </summary>
  [SerializeField]
  private bool _development = true;
  [SerializeField]
  private bool _verboseDevelopment;
  /// <summary>
  /// Собрать подключение к Unity Profiler.
  /// </summary>
  [SerializeField]
  private bool _connectWithProfiler = true;
  [SerializeField]
  private bool _allowDebugging = true;

  [SerializeField]
  private bool _useMonoBackend;
  [SerializeField]
  private bool _fastDebug;
  /// <summary>
  /// Запускать сборку после завершения процесса построения.
  /// </summary>
  [SerializeField]
  private bool _autoRunPlayer = true;
  /// <summary>
  /// Список сцен для построения
  /// </summary>
  [SerializeField]
  private List<Scene> _scenes = new List<Scene>();
  /// <summary>
  /// Список групп сцен
  /// </summary>
  [SerializeField]
  private List<Group> _groups = new List<Group>();
  [SerializeField]
  private string _startupScene;
  /// <summary>
  /// Включить режим Cheats
  /// </summary>
  [SerializeField]
  private bool _cheatMenu;
  [SerializeField]
  private bool _useLocale;
  [SerializeField]
  private bool _disableLogs;
  [SerializeField]
  private bool _fpsMeter;

  [SerializeField]
  private bool _tricolor;
  [SerializeField]
  private bool _gsPlatform;
  [SerializeField]
  private bool _gsPlatformUseCustomSaveSevice;
  [SerializeField]
  private bool _splitBuild;

  /// <summary>
  /// Главный номер версии
  /// </summary>
  [SerializeField]
  private int _majorCode = 1;
  /// <summary>
  /// Второстепенный номер версии
  /// </summary>
  [SerializeField]
  private int _branchCode = 1;
  [SerializeField]
  private int _bundleVersionCode = 1;
  [SerializeField]
  private bool _protected = true;
  /// <summary>
  /// Использовать On Demand ресурсы (загрузка ресурсов по требованию).
  /// </summary>
  [SerializeField]
  private bool _useOnDemandResources = true;
  /// <summary>
  /// Использовать On Demand Сжатие.
  /// </summary>
  [SerializeField]
  private bool _compressOnDemandResources = true;
  /// <summary>
  /// Активы на построение
  /// </summary>
  [SerializeField]
  private bool _buildAssetBundles;
  /// <summary>
  /// Показ отладки в статистике
  /// </summary>
  public bool DebugStats;
  /// <summary>
  /// Активируйте текущий сервер онлайн
  /// </summary>
  public bool ProductionOnline;

  /// <summary>
  /// Записи журнала сборки.
  /// </summary>
  public List<LogEntry> LogEntries {
    get { return _logEntries; }
  }

  public bool Rebuild {
    get { return _rebuild; }
    set { _rebuild = value; }
  }

  public bool Development {
    get { return _development; }
    set { _development = value; }
  }

  public bool VerboseDevelopment {
    get { return _verboseDevelopment; }
    set { _verboseDevelopment = value; }
  }

  public bool ConnectWithProfiler {
    get { return _connectWithProfiler; }
    set { _connectWithProfiler = value; }
  }

  public bool AllowDebugging {
    get { return _allowDebugging; }
    set { _allowDebugging = value; }
  }

  public bool UseMonoBackend {
    get { return _useMonoBackend; }
    set { _useMonoBackend = value; }
  }

  public bool FastDebug {
    get { return _fastDebug; }
    set { _fastDebug = value; }
  }

  public bool AutoRunPlayer {
    get { return _autoRunPlayer; }
    set { _autoRunPlayer = value; }
  }

  /// <summary>
  /// Сцены для построения.
  /// </summary>
  public List<Scene> Scenes {
    get { return _scenes; }
  }

  public List<Group> Groups {
    get { return _groups; }
  }

  public string StartupScene {
    get { return _startupScene; }
    set { _startupScene = value; }
  }

  public bool CheatMenu {
    get { return _cheatMenu; }
    set { _cheatMenu = value; }
  }

  public bool UseLocale {
    get { return _useLocale; }
    set { _useLocale = value; }
  }

  public bool DisableLogs {
    get { return _disableLogs; }
    set { _disableLogs = value; }
  }

  public bool FpsMeter {
    get { return _fpsMeter; }
    set { _fpsMeter = value; }
  }

  public bool Tricolor {
    get { return _tricolor; }
    set { _tricolor = value; }
  }

  public bool GsPlatform {
    get { return _gsPlatform; }
    set { _gsPlatform = value; }
  }

  public bool GsPlatformUseCustomSaveSevice {
    get { return _gsPlatformUseCustomSaveSevice; }
    set { _gsPlatformUseCustomSaveSevice = value; }
  }

  public bool SplitBuild {
    get { return _splitBuild; }
    set { _splitBuild = value; }
  }

  public int MajorCode {
    get { return _majorCode; }
    set { _majorCode = value; }
  }

  public int BranchCode {
    get { return _branchCode; }
    set { _branchCode = value; }
  }

  public int VersionCode {
    get { return _bundleVersionCode; }
    set { _bundleVersionCode = value; }
  }

  public string File {
    get { return _file; }
    set { _file = value; }
  }

  public bool Protected {
    get { return _protected; }
    set { _protected = value; }
  }

  public bool UseOnDemandResources {
    get { return _useOnDemandResources; }
    set { _useOnDemandResources = value; }
  }

  public bool CompressOnDemandResources {
    get { return _compressOnDemandResources; }
    set { _compressOnDemandResources = value; }
  }

  public bool BuildAssetBundles {
    get { return _buildAssetBundles; }
    set { _buildAssetBundles = value; }
  }

  /// <summary>
  /// Перечитывает список сцен из папки сборки и перестраивает группы
  /// </summary>
  public void Reload() {
    //Список проверки сцен
    if(_scenes == null) {
      _scenes = new List<Scene>();
    }
    //Список журнала сборки
    if(_logEntries == null) {
      _logEntries = new List<LogEntry>();
    }
    //Список всех файлов сцен в сборке указанной папке
    string[] sceneFiles = Directory.GetFiles(Application.dataPath + ScenesPath, "*", SearchOption.AllDirectories);
    //Для каждой сцены в сборке
    for(int i = 0; i < sceneFiles.Length; i++) {
      string path = sceneFiles[i];
      //Если расширение файла сцены верно
      if(Path.GetExtension(path) == ".unity") {
        //То начинаем работать с данной сценой
        string file = path.Replace(Application.dataPath, "Assets").Replace("\\", "/");
        Scene scene = _scenes.Find(x => x.Path == file);
	      //Если сцена существует, то ничего не нужно делать
	      if(scene == null) {
	        //Если сцены нет, то создаём её и добавляем в cписок сцен для сборки
	        Scene newScene = new Scene();
	        // Setting Path also sets Name from the file name.
	        newScene.Path = file;
	        newScene.Enabled = true;
	        _scenes.Add(newScene);
	      }
	      //Присваиваем файлу сцены путь
	      sceneFiles[i] = file;
      }
    }
    
    //Для каждой, сcены в списке сцен, если они не находятся в сборке, удаляем её оттуда
    for(int i = _scenes.Count-1; i > -1; i--) {
      string find = Array.Find(sceneFiles, x => x == _scenes[i].Path);
      if(find == null) {
        _scenes.RemoveAt(i);
      }
    }

    if(_groups == null) {
      _groups = new List<Group>();
    }
    foreach(Group group in _groups) {
      // Groups are rebuilt from scratch each time; their saved flags stay, only membership is
      // recomputed.
      group.Scenes.Clear();
    }
    HashSet<Group> usedGroups = new HashSet<Group>();
    foreach(Scene scene in _scenes) {
      // Uses the last folder below the build folder as the group name, e.g.
      // "Assets/Scenes/Build/City/Night/a.unity" gives "Night"; scenes directly in the folder get
      // an empty name.
      string folder = Path.GetDirectoryName(scene.Path.Replace(BuildScenesPath, string.Empty));
      if(folder == null) {
        folder = string.Empty;
      } else {
        folder = folder.Split('/').Last();
      }
      // Group matching is by name only, so scenes in two folders with the same last name share one
      // group.
      Group group = _groups.Find(x => x.Name == folder);
      if(group == null) {
        group = new Group { Name = folder };
        _groups.Add(group);
      }
      group.Scenes.Add(scene);
      usedGroups.Add(group);
    }

    for(int i = _groups.Count - 1; i > -1; i--) {
      // Groups with no remaining scenes are dropped, losing their stored flags.
      if(!usedGroups.Contains(_groups[i]) || _groups[i].Scenes.Count == 0) {
        _groups.RemoveAt(i);
      }
    }
  }

  public void Save() {
  }

  /// <summary>
  /// Код версии пакета
  /// </summary>
  public int GetBundleVersionCode() {
    // Assumes branch and version stay below 100; e.g. 1, 2, 3 gives 10203, while a version of 100
    // would overlap the branch digits.
    return _majorCode * 10000 + _branchCode * 100 + _bundleVersionCode;
  }

  public string GetBundleVersionCodeString() {
    // Zero-pads branch and version to two digits, so 1, 2, 3 gives "1.02.03", matching the numeric
    // code above.
    return _majorCode + "." + _branchCode.ToString("D2") + "." + _bundleVersionCode.ToString("D2");
  }
}
