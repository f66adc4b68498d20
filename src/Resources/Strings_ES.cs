/*
 * Holds the Spanish wording of the interface as compile-time string constants, under the same
 * names and grouping as Strings_EN, so every key has a counterpart in both languages. Some values
 * are spelled the same as in English, such as TabMonitor, GrpTelegram, GrpGeneral, LblTgChatId and
 * MsgSettingsTitle. They are still declared here so that no key is missing. The accented letters
 * and the opening ¿ are literal characters, so the file must stay in an encoding the compiler
 * reads as the same text, such as UTF-8.
 */
namespace IPMonitor.Resources;

public static class Strings_ES
{
    // Tabs
    public const string TabMonitor = "Monitor";
    public const string TabSettings = "Configuración";
    public const string TabLogs = "Registros";
    public const string TabHelp = "Ayuda";

    // Buttons
    public const string BtnAdd = "Agregar";
    public const string BtnEdit = "Editar";
    public const string BtnDelete = "Eliminar";
    public const string BtnStartAll = "Iniciar Todo";
    public const string BtnStopAll = "Detener Todo";

    // DataGridView columns
    public const string ColName = "Nombre";
    public const string ColTarget = "Destino";
    public const string ColType = "Tipo";
    public const string ColStatus = "Estado";
    public const string ColLastCheck = "Última Revisión";
    public const string ColFails = "Fallos";

    // Context menu
    public const string CtxEdit = "Editar";
    public const string CtxDelete = "Eliminar";
    public const string CtxToggle = "Habilitar / Deshabilitar";
    public const string CtxCheckNow = "Revisar Ahora";

    // Status bar
    public const string StatusRunning = "Monitoreando: Activo";
    public const string StatusStopped = "Monitoreando: Detenido";
    /// <summary>
    /// Uses the same single {0} seconds item as the English version. Keep the item number when
    /// rewording, since the argument comes from the caller and not from the text.
    /// </summary>
    public const string StatusNextCheck = "Próxima revisión en: {0}s";

    // Settings tab - Email
    public const string GrpEmail = "Correo Electrónico (SMTP)";
    public const string LblEmailServer = "Servidor SMTP:";
    public const string LblEmailPort = "Puerto:";
    public const string LblEmailUser = "Usuario:";
    public const string LblEmailPass = "Contraseña:";
    public const string LblEmailFrom = "Remitente:";
    public const string LblEmailTo = "Destinatario:";
    public const string ChkEmailSsl = "Usar SSL";
    public const string ChkEmailEnabled = "Habilitar Correo";

    // Settings tab - Telegram
    public const string GrpTelegram = "Telegram";
    public const string LblTgToken = "Token del Bot:";
    public const string LblTgChatId = "Chat ID:";
    public const string ChkTgEnabled = "Habilitar Telegram";

    // Settings tab - SMS
    public const string GrpSms = "SMS / WhatsApp (Gateway HTTP)";
    public const string LblSmsUrl = "URL de la API:";
    public const string LblSmsKey = "Clave de API:";
    public const string LblSmsFrom = "Número Origen:";
    public const string LblSmsTo = "Número Destino:";
    public const string ChkSmsEnabled = "Habilitar SMS/WhatsApp";

    // Settings tab - General
    public const string GrpGeneral = "General";
    public const string ChkMinimizeToTray = "Minimizar a la bandeja";
    public const string ChkStartMinimized = "Iniciar minimizado";
    public const string ChkAutoStartMonitoring = "Iniciar monitoreo al arrancar";
    public const string ChkDarkMode = "Modo oscuro";
    public const string LblLanguage = "Idioma:";
    public const string BtnSaveSettings = "Guardar Configuración";
    public const string BtnOpenLogFolder = "Abrir Carpeta de Registros";

    // Tray menu
    public const string TrayShow = "Mostrar";
    public const string TrayStart = "Iniciar Monitoreo";
    public const string TrayStop = "Detener Monitoreo";
    public const string TrayExit = "Salir";

    // Messages
    public const string MsgDeleteConfirm = "¿Eliminar '{0}'?";
    public const string MsgDeleteTitle = "Confirmar";
    public const string MsgSettingsSaved = "Configuración guardada.";
    public const string MsgSettingsTitle = "IPMonitor";
    public const string MsgLogFolderNotFound = "Carpeta de registros no encontrada.";

    // Add/Edit dialog
    public const string FormTitleAdd = "Agregar / Editar Destino";
    public const string LblName = "Nombre:";
    public const string LblTargetAddr = "Destino (IP/Dominio/URL):";
    public const string LblType = "Tipo:";
    public const string LblPort = "Puerto:";
    public const string LblFailThreshold = "Fallos antes de alerta:";
    public const string LblSuccessThreshold = "Éxitos para recuperación:";
    public const string LblInterval = "Intervalo (seg):";
    public const string ChkEnabled = "Habilitado";
    public const string BtnOk = "Aceptar";
    public const string BtnCancel = "Cancelar";
    public const string ValNameRequired = "El nombre es obligatorio.";
    public const string ValTargetRequired = "El destino (IP o dominio) es obligatorio.";
    public const string ValTitle = "Validación";

    // Latency chart
    public const string GraphSelectTarget = "Selecciona un destino para ver la latencia";
    public const string GraphNoData = "Sin datos de latencia aún";

    // Help tab
    public const string HelpTitle = "IPMonitor - Ayuda y Documentación\n\n";
    public const string HelpOverviewTitle = "Descripción General\n";
    public const string HelpOverviewBody = "IPMonitor verifica continuamente la disponibilidad de direcciones IP, dominios, endpoints HTTP, puertos TCP y servicios de streaming. Cuando un destino cae o se recupera, envía alertas por Correo, Telegram o SMS/WhatsApp.\n\n";
    public const string HelpMonitorTitle = "Pestaña Monitor\n";
    /// <summary>
    /// The colour legend translates the status names, but MonitorTarget.StatusDisplay shows
    /// Status.ToString(), so the grid reads Online, Offline and Unknown in both languages. Only the
    /// disabled label switches, to Deshabilitado; it is chosen by AppLanguage.Current inside
    /// MonitorTarget and not taken from this class.
    /// </summary>
    public const string HelpMonitorBody = "• Agregar/Editar/Eliminar destinos con los botones o el menú contextual (clic derecho).\n• Usa 'Iniciar Todo' para comenzar el monitoreo y 'Detener Todo' para pausarlo.\n• Clic derecho en un destino para habilitarlo/deshabilitarlo o ejecutar una revisión inmediata.\n• Selecciona una fila para ver el gráfico de latencia en el panel inferior.\n• Colores de estado: Verde = En línea, Rojo = Fuera de línea, Blanco = Desconocido.\n\n";
    public const string HelpTypesTitle = "Tipos de Revisión\n";
    /// <summary>
    /// Only Puerto is translated in this list, while Ping, HTTP and Streaming keep their English
    /// spelling. The padding brings every name to eleven characters, so the dashes line up when
    /// shown in a fixed-width font.
    /// </summary>
    public const string HelpTypesBody = "• Ping       - Ping ICMP (3s de espera). Funciona para cualquier host.\n• HTTP       - GET HTTP, éxito = código 200-399.\n• Puerto     - Conexión TCP a un puerto específico (5s de espera).\n• Streaming  - Revisión de puerto TCP + HTTP de respaldo para RTMP/HLS.\n\n";
    public const string HelpThreshTitle = "Umbrales de Alerta\n";
    /// <summary>
    /// The defaults 3 and 2 must stay in step with MonitorTarget and with the English text, since
    /// all three state the same values.
    /// </summary>
    public const string HelpThreshBody = "• 'Fallos antes de alerta' (por defecto 3): alerta solo tras N fallos consecutivos.\n• 'Éxitos para recuperación' (por defecto 2): alerta de recuperación tras N éxitos consecutivos.\n  Esto evita alertas por fluctuaciones de red transitorias.\n\n";
    public const string HelpSettingsTitle = "Pestaña Configuración\n";
    /// <summary>
    /// Has the same literal braces as the English body, so using it as the format string for
    /// string.Format would throw a FormatException.
    /// </summary>
    public const string HelpSettingsBody = "• Correo: Configura el servidor SMTP para alertas por correo.\n• Telegram: Proporciona un Token de Bot y Chat ID para notificaciones Telegram.\n• SMS/WhatsApp: Usa cualquier gateway HTTP (ej. Twilio, D7 Networks).\n  Payload enviado: { apikey, from, to, message }.\n• Intervalo por Destino: Cada destino tiene su propio intervalo de revisión (en segundos).\n• Minimizar a la bandeja: La app se oculta en la bandeja del sistema al minimizar/cerrar.\n\n";
    public const string HelpLogsTitle = "Pestaña Registros\n";
    /// <summary>
    /// AAAA stands for the year in Spanish; the pattern is display text only and has no part in
    /// building the log file names.
    /// </summary>
    public const string HelpLogsBody = "• Salida de registro en vivo en tiempo real.\n• Archivos de registro diarios guardados en logs/log_AAAA-MM-DD.txt junto al ejecutable.\n• Haz clic en 'Abrir Carpeta de Registros' para ver los archivos en el Explorador.\n\n";
    public const string HelpTrayTitle = "Bandeja del Sistema\n";
    public const string HelpTrayBody = "• Doble clic en el ícono de la bandeja para restaurar la ventana.\n• Clic derecho para: Mostrar, Iniciar Monitoreo, Detener Monitoreo, Salir.\n\n";
    public const string HelpDataTitle = "Archivos de Datos\n";
    public const string HelpDataBody = "• targets.json - Lista guardada de destinos monitoreados.\n• settings.json - Configuración de la aplicación.\n\n";
    public const string HelpCredits = "Example Studio (C) 2026 V3.1\n";
    /// <summary>
    /// Keeps the trailing space of the English HelpWebsite, so text appended after it stays apart
    /// from the colon.
    /// </summary>
    public const string HelpWebsite = "Sitio web: ";
}
