using System;
using System.Runtime.InteropServices;

namespace orui_classic
{
    [Flags]
    internal enum CmdArgs
    {
        None            = 0x00,
        FileMaskPath    = 0x01,
        OutputDir       = 0x02,
        RecoverToCommonDir = 0x04,
        RunDemo         = 0x08,
        Pwd             = 0x10,
        LogPath         = 0x20,
        OutputFormat    = 0x40,
        TempDir         = 0x80,
        SingleFile      = 0x100,
        Resursive       = 0x200,
    }

    internal enum ConsoleResult
    {
        OK = 0,
        NoRun,
        CommandLineNotSupported,
        InvalidTargetDir,
        FileDirNotExists,
        FileDirEmpty,
        BadArgsCount,
        InvalidSign,
        NoArguments,
        LogPathNotExists,
        TempDirNotExists,
        ShowHelp,
        FilelistNotFound,
        InvalidFileInFilelist,
        SfNotSupported,
        SfOfNotEqual,
        OfBadFormat,
        OfNotSupported,
        SfManyFiles,
        SfNoFilename,
        CommonDirNotSupported,
        FileListWrongType,
        UnknownArgument,
    }

    public enum MainMode
    {
        RunNormal = 0,
        RunLMNormal,
        RunLMActivate,
        RunLMDeactivate,
        RunLMNormalUG,
        RunLMActivateUG,
        RunLMDeactivateUG,
        RunCommandLine,
        NoRunParam,
    }
}

namespace WELVATOR
{
    public enum UGMenuItems
    {
        OpenFile = 0,
        CancelOpenFile = 1,
        OpenPartition = 2,
        CancelOpenPartition = 3,
        SaveFile = 4,
        CancelSaveFile = 5
    }

    public enum UGMenuItemsActions
    {
        Show = 0,
        Hide = 1,
        Enable = 2,
        Disable = 3,
    }

    public enum UGCommand
    {
        SetPublisher = 0,                       // Установить Publisher
        HideCtrl,                               // Скрыть контрол
        ShowCtrl,                               // Отобразить контрол
        ClearCtrl,                              // Очистить контрол
        SetImageList,                           // Установить Image List
        ClearList,                              // Очистить ListView
        SetListCurNode,                         // Фильтровать по папке
        ListItemAdded,                          // Добавлен новый элемент в ListView
        GettingPreviewNode,                     // Получить текущую папку (для прогрева)
        GettingPreviewItem,                     // Получить текущий эл-т (для превью)
        DspchNotifyGot,                         // Получить сообщение UG
        NodeCheckChanged,                       // Check папки (Tree) изменился
        ItemCheckChanged,                       // Check эл-та (List) изменился
        CheckStateInform,                       // Состояние чекбоксов на момент переиндексации дерева
        GetCheckedItems,                        // Получить checked эл-ты папки (для записи на диск)
        GetCheckedElementsForRecover,           // Получить checked эл-ты (для записи)
        ShowSplashWindow,                       // Показать сплэш
        OpenContainer,                          // Открыть контейнер
        CloseFile,
        TreeCheckRoot,                          // Очистить checkbox корня дерева
        RunRecover,                             // Восстановление
        FillCheckedElementsCount,               // Заполнить количество эл-тов и папок (на форме восстановления)
        SetStatus,                              // Установить статус файла
        SendTimerInfo,                          // Снять время сессии восстановления
        SetSilentStatus,
        SetSplitterInfo,
        SetServiceMessageText,
        ReOpenFile,
        GetCheckedTreeNode,                     // Получить текущую папку (см. Program.cs)
        ShowMsvPages,                           // Показать табы паспорта
        HideMsvPages,                           // Скрыть табы паспорта
        DisableMsvPages,                        // Деактивировать табы паспорта
        ResetMsvPages,                          // Сброс табов паспорта
        EnableTreeCheckBoxes,                   // Включить/выключить checkbox в дереве папок
        SetStatusText,                          // Печать текста в статусбар
        SearchFinished,                         // Поиск восстановленного завершен
        ClearSearchPane,                        // Очистить панель поиска
        NoItemsForPreview,                      // В тек. папке нет эл-тов
        GotItemsForPreview,                     // В папке есть эл-ты для отображения
        NeedRefreshPreview,                     // загрузить новый эл-т для предпросмотра
        SilentNameTooLong,                      // В тихом режиме имя слишком длинное
        SilentOutputNameTooLong,
        SetIndexedMessage,                      // Выводим сообщение В ХОД ПЕРЕИНДЕКСАЦИИ
        SetShowCorruption,                      // Показать проблемные эл-ты
        ValidatePreview,                        // Покзазать превью
        EnableCtrl,                             // Активировать контрол
        DeleteProcessing,                       // Удаление проверенных элементов
        OpenFile,                               // Открыть файл
        ShowMessage,
        GettingNodeItems,                       // Поиск в папке
        FocusItemList,                          // Перевод фокуса в ListView
        SearchItemChecked,                      // Отмеченный элемент найден при поиске
        GotSearchItem,                          // Вставить (добавить) найденный эл-т
        EnableTreeCheckProcessing,              // Запретить выполнять обработку событий BeforeCheckChanged и AfterChange
        ShowTree,                               // Активировать TreeView в SelectRecoveryGroupControl
        SelectListItemById,                     // Установить фокус на елемент с указанным id
        SelectListItemByIndex,                  // Установить фокус на елемент с указанным индексом
        SelectFirstListItem,                    // Установить фокус на первый елемент
        SelectNode,                             // Установить фокус на папку с указанным id
        ListFillCompleted,                      // Все элементы добавлены в List View. Обработать точное число элемнтов в папке.
        SelectPreviewTabByIndex,                // Выбор вкладки (если доступно) предпросмотра c указанным индексом
        AddProcessingNode,                      // Добавить в очередь папку для обработки
        UpdateMarkAll,                          // Обновить состояние UG_RECOVERY_MARK_ALL в форме фильтра
    }

    public enum StatusMessagePriority
    { 
        MP_NORMAL = 0,
        MP_PARSE = 1,
        MP_RECOVER = 2,
        MP_GETITEMS= 3,
        MP_TOPLEVEL = 4,
    }

    public enum TimerStateInfo
    {
        ST_START = 0,
        ST_PAUSE = 1,
    }

    /// <summary>
    /// Делегат для события изменения состояния TreeView
    /// </summary>
    public delegate void UGVisibilityChangedDelegate(UGVisibilityEventArgs e);
}

namespace WELVATOR.UGControls
{
    /// <summary>
    /// Вид сортировки для TreeView в Performer
    /// </summary>
    enum SortType
    {
        SORT_NODE,      // Как пришло в TreeViewSortOrder
        SORT_ASC,       // По возрастанию
        SORT_DESC       // По убыванию
    }
}

namespace orui_classic
{
    public delegate void DelegateFunc();

    public enum NoteType
    {
        Normal,
        Warning,
        Error,
    }
       
    public enum OR_Codes
    {
        or_ok=0,	                                        // нормально закончено
        or_ok_inp=-11, 	                                // получено менее запрашиваемого
        or_ok_manypst=-0x11, 	                        // не открыт т.к. >1 .pst файла
        or_ok_comp_fonts=-26,                           // Компресованные пстшки поиск не поддерживает
        or_ok_esr_oversize=-27,                         // Превышение объема выгрузки лицензии Школы (записали то что есть)
        or_ok_need_wpr=-29, 	                        // нет следов восстановления, нужно повторное выполнение N раз
        or_ok_ad_notfound=-30,                          // Синхронизация с AD во время выгрузки не удалась
        or_orcmn     =-1,	                            // ошибка, см. err.msg
        or_internal  =-2,	                            // внутренняя ошибка
        or_ntr       =-3, 	                            // неполная операция
        or_crf       =-4, 	                            // не создал выходной файл
        or_cwf       =-5, 	                            // не записал выходной файл
        or_enomem    =-6, 	                            // не хватает памяти
        or_ispstfile =-7, 	                            // задан pst-файл в качестве исходного
        or_otlopen   =-8, 	                            // не открыл для сравнения outlook.pst
        or_bad_password =-10,                           // неправильный пользовательский пароль
        or_sqlopen =-12, 	                            // не открыл .sql-файл
        or_cnmsisam=-15,                                // нет поддержки для ISAM
        or_cnmsofd=-16,                                 // нет поддержки для OFD
        or_invover =-18, 	                            // недопустимый override-параметр
        or_enodisk =-20, 	                            // нет диска для сеанса
        or_notemp  =-22, 	                            // нет прав на создание временного файла
        or_efsnopwd=-23,                                // попытка доступа к EFS без ввода пароля
        or_accessdmg=-24,                               // Access восстановлен с потерями
        or_accessrec=-25,                               // Access восстановлен без потерь со сбитыми PageSize и DesignMasterId
        or_nojetdll=-28,                                // нет библиотеки JET (jet500.dll) для работы с файлами Access
        or_toolongresultpath=-31,                       // Слишком длинное имя каталога для сохранения результатов восстановления
        or_cnppt    =-100,
        or_cnmapi   =-200,
        or_cndao    =-300,
        or_cnaccess =-400,
        or_cnoutlook=-500,
        or_cnwapi   =-600,
        or_cnmny    =-700,
        or_mny_tpl_err=or_cnmny-1,                      // шаблон Money не найден или он сохранен под другим именем
        or_ad_domain_ctr_notfound = -800,
        or_con_already_runned	=	-777,           // Консольная копия уже запущена. Поиск AD
        or_cnusrcnc=-1000,
        or_outlnotdetected = -1666,                     // При переоткрытии файла не найден Outlook (в профиле клиента)
        or_wrong_enterprise_detect = -2000,             //Ошибка при обработке Enterprise верисии
        or_ad_notcreate = -2100,                        //Ошибка при создании экземпляра AD
        or_extensionnotsupported	=	-32,    // Расширение не поддерживается
    }

    // Для индексации картинок в TreeView
    public enum TreeViewStateImages
    {
        Unchecked,
        Checked,
        Indeterminate 
    }

    /// <summary>
    /// Для хранения отступов в пользовательском интерфейсе
    /// </summary>
    public enum UiOffsets
    {
        VerticalOffset  = 12,   // Расстояние между элементами по вертикали
        VerticalPadding = 4,    // Отступы для элементов управления при использовании елемента элемента AutoSize
        LeftPadding     = 16,   // Левый отступ
        RightPadding    = 16    // Правый отступ
    }

    internal enum ErrorSubSate
    {
        CountLimit = 0,
        SizeLimit,
        System,
        PathTooLong
    }

    internal enum WarningSubSate
    {
        Network = 0,
        Extension,
        AssociatedFileNotFound,
        NeedCheckProduct,
        ProductNotDetected
    }

    internal enum NormalSubState
    {
        None    = 0,
        DemoSizeStd,
        DemoSizeEnt,
    }
}

namespace activation
{ 
    public enum ErrorCodes
    {
      ERR_OK,
      ERR_SOCKET,
      ERR_CONNECT,
      ERR_SEND, 
      ERR_RECEIVE,
      ERR_REQUEST,
      ERR_BAD_RESPOND,
      ERR_RSA,
      ERR_BUFFER,
      ERR_INTER_SERVER,
      ERR_CANCEL_RECORD,
      ERR_LIMIT_RECORDS,
      ERR_HIDS_LIMIT,
      ERR_UNKNOWN_KEY,
      ERR_UNKNOWN_ERROR
    }

    public struct SystemInfo
    {
        public uint oem;
        public uint dwPageSize;
        public IntPtr lpMinimumApplicationAddress;
        public IntPtr lpMaximumApplicationAddress;
        public IntPtr dwActiveProcessorMask;
        public uint dwNumberOfProcessors;
        public uint dwProcessorType;
        public uint dwAllocationGranularity;
        public ushort wProcessorLevel;
        public ushort wProcessorRevision;
    }
}

namespace orui_classic.ibr_exec
{
    public enum ServerType
    { 
        InterBase,
        FireBird,
        Unknown
    };
}

namespace orui_classic
{
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void _OnExecScriptProgress(string path, int progress);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void _OnExecScriptComplete(string path, int done, int errors);
}

namespace orui_classic
{
    enum exec_Errors
    {
        MYSQL_ERROR         = -1,
        COULD_NOT_LOAD_DLL  = -2,
        IMPORTER_DOES_NOT_EXIST = -3,
        COULD_NOT_OPEN_FILE = -4,
        COULD_NOT_CREATE_LOG = -5,
        IMPORT_WAS_CANCELED = -6,
        COULD_NOT_FIND_SCRIPTS = -7,
        COULD_NOT_COPY_FILE  = -8
    };
}
