using System;
using UnityEngine;

/// <summary>
/// Глобальный  logger для хранения сообщений уровня
/// </summary>
public class BuildLog: IDisposable {
  /// <summary>
  /// High is 0 and Normal is 1; a message passes LogBuild when its level is at or below the level
  /// chosen in Begin.
  /// </summary>
  public enum Verbosity {
    High,
    Normal
  }

  //Flag для построения состояния 
  public static bool isBuilding { get; private set; }
  //Флаг ошибки в процессе
  public static bool HasErrors { get; private set; }
  //Окно для логгирования сообщений
  public static IWindow BuildLogWindow { get; set; }
  //Окно для отображения ошибок процесса
  public static IWindow BuildErrorsWindow { get; set; }
  //Построение информации
  public static string Info { get; set; }
  //Построение текущего шага
  public static int CurrentStep { get; set; }
  //Общее построение количество шагов
  public static int TotalSteps { get; set; }
  //Сцена текущая для обработки построения
  public static int CurrentScene { get; set; }
  //Total количество сцен в процессе построения
  public static int TotalScenes { get; set; }

  public static string Scene { get; set; }
 
  //See Unity Debug.Log
  public static void Log(string message, Verbosity verbosity = Verbosity.High) {
    // Outside a build, messages go to the Unity console and are not stored in LogEntries.
    if(isBuilding) {
      //Если построение состояния регистрации сообщения в журнал.
      LogBuild(message, BuildSettings.LogEntry.Type.Message, true, verbosity);
    } else {
      //Если не построение регистрировать обычно
      Debug.Log(message);
    }
  }

  //See Unity Debug.LogWarning
  public static void LogWarning(string message, Verbosity verbosity = Verbosity.High) {
    if(isBuilding) {
      //Если построение состояния регистрировать в журнал
      LogBuild(message, BuildSettings.LogEntry.Type.Warning, true, verbosity);
    } else {
      //Если не в процессе обычного регистрации
      Debug.LogWarning(message);
    }
  }

  //See Unity Debug.LogError
  public static void LogError(string message, Verbosity verbosity = Verbosity.High) {
    if(isBuilding) {
      //Если построение состояния регистрации ошибки
      LogBuild(message, BuildSettings.LogEntry.Type.Error, true, verbosity);
    } else {
      //Если не в построении регистрировать error
      Debug.LogError(message);
    }
  }

  //See Unity Debug.LogException
  public static void LogException(Exception e) {
    // Only exceptions set HasErrors; LogError entries do not, so a build with only LogError calls
    // ends with the plain finish line.
    if(isBuilding) {
      //Если строилось state регистрации сообщения об исключении 
      LogBuild(e.Message, BuildSettings.LogEntry.Type.Error, true, Verbosity.High, e);
      //Фокус окна ошибки
      if(BuildErrorsWindow != null) {
        BuildErrorsWindow.Focus();
        BuildErrorsWindow.Repaint();
      }
      //Установить флаг error в журнал
      HasErrors = true;
    } else {
      //Если не был процесс создания и записан исключение
      Debug.LogException(e);
    }
  }

  //При сборке записывает сообщение диалога в журнал
  public static void DisplayDialog(string title, string message, string ok) {
    // When not building, nothing is shown or logged and the dialog call has no effect.
    if(isBuilding) {
      LogBuild(message, BuildSettings.LogEntry.Type.Error, true, Verbosity.High);
    }
  }

  //При сборке записывает сообщение диалога в журнал и возвращает inEditorResult
  public static bool DisplayDialog(string title, string message, string ok, string cancel, bool inEditorResult) {
    // The result is inEditorResult whether or not a build is running; no dialog is shown.
    if(isBuilding) {
      //Если построение state запись сообщения об ошибке
      LogBuild(message, BuildSettings.LogEntry.Type.Error, true, Verbosity.High);
      return inEditorResult;
    }
    return inEditorResult;
  }

  //Построение регистратора сообщений в журнал
  public static void LogBuild(string message, BuildSettings.LogEntry.Type type, bool scene = true, Verbosity verbosity = Verbosity.High, Exception e = null) {
    // Entries more detailed than the chosen level are dropped; with Normal chosen, both levels
    // pass, with High only High does.
    if(verbosity <= _verbosity) {
      //Если текущий уровень регистрации - сообщение верно
    message = (scene) ? ">" + Scene + " -> " + message : ">" + message;
      //Добавление сообщения в журнал настроек сборки
    BuildSettings.Instance.LogEntries.Add(
      new BuildSettings.LogEntry() {
        Message = message,
        MessageType = type,
        StackTrace = (e == null) ? null : e.StackTrace
      }
    );
      //Сквозные обновления в журнале регистрации окно
    if(BuildLogWindow != null) {
      BuildLogWindow.Repaint();
    }
    }
  }

  /// <summary>
  /// Progress-bar and Update calls do nothing here and DisplayCancelableProgressBar always reports
  /// no cancel.
  /// </summary>
  public static void DisplayProgressBar(string title, string info, float progress) {
  }

  public static bool DisplayCancelableProgressBar(string title, string info, float progress) {
    return false;
  }

  public static void ClearProgressBar() {
  }

  public static void Update() {
  }
  /// <summary>
  /// Сброс состояния фокуса для настроек построения.
  /// </summary>
  public static void Reset() {
    // Clears only progress fields; HasErrors, isBuilding and the log entries are left as they are.
    Info = string.Empty;
    Scene = string.Empty;
    TotalSteps = 0;
    TotalScenes = 0;
    CurrentStep = 0;
    CurrentScene = 0;
  }

  /// <summary>
  /// Начало процесса сборки: очищает журнал и возвращает объект, завершающий сборку при Dispose.
  /// </summary>
  public static BuildLog Begin(Verbosity verbosity) {
    // ресет информации и окна состояния
    BuildSettings.Instance.LogEntries.Clear();

    if(BuildLogWindow != null) {
      BuildLogWindow.Repaint();
    }

    // Must be set before isBuilding becomes true so the first logged message is filtered with the
    // new level.
    _verbosity = verbosity;

    // состояние сборки - true
    isBuilding = true;

    // Intended for a using block: Dispose ends the build and writes the closing line.
    return new BuildLog();
  }

  /// <summary>
  /// Завершает сборку и записывает итоговое сообщение в журнал.
  /// </summary>
  public void Dispose() {
    // isBuilding is cleared first, but LogBuild does not check it, so the final line is still
    // recorded.
    isBuilding = false;
    if(HasErrors) {
      LogBuild(" ====== Build finished with errors ======", BuildSettings.LogEntry.Type.Error, false);
    } else {
      LogBuild(" ====== Build finished ======", BuildSettings.LogEntry.Type.Message, false);
    }
    //При следующем построение false
    HasErrors = false;
  }

  private static Verbosity _verbosity;
}
