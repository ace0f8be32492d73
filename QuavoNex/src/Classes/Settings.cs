using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;

using Norberio.Common.Settings;

namespace QuavoNex.Classes
{
	/// <summary>
	/// Keeps the main window's size, maximized state and position for each user in an XML file
	/// under the local application data folder.
	/// </summary>
	public class Settings
	{
		/// <summary>
		/// Имена секций в xml-файле
		/// </summary>
		private class SectNames
		{
			/// <summary>
			/// Имя секции "Основное окно"
			/// </summary>
			public const string MAIN_FORM = "MAIN_FORM";
			
			/// <summary>
			/// Имя секции "Подключение к передатчику"
			/// </summary>
			public const string CONN = "CONN";
		}

		/// <summary>
		/// Имена Key-ов
		/// </summary>
		private class KeyNames
		{
			/// <summary>
			/// Key для размеров Main Window
			/// </summary>
			public const string Size		= "Size";

			/// <summary>
			/// Key для состояния Main Window (Maximized)
			/// </summary>
			public const string Maximized	= "Maximized";

			/// <summary>
			/// Key для значения ширины
			/// </summary>
			public const string Width		= "Width";

			/// <summary>
			/// Key для значения высоты
			/// </summary>
			public const string Height		= "Height";

			/// <summary>
			/// Key для положения Main Window
			/// </summary>
			public const string Location	= "Location";


			//--------------------- Подключение -------------------------
			/// <summary>
			/// Key для выбранного устройства для подключения
			/// </summary>
			public const string ConnDevice = "ConnDevice";
		}
		//---------------------- Private variables -----------------------------
		private AppSettings		apMgr;				// settings app manager
		private readonly string	strFName;			// имя файла настроек
		private readonly string	strDir;				// папка сохранения настроек

		/// <summary>
		/// Stays true if loading failed in the constructor. Save then writes to the file name
		/// explicitly instead of saving the loaded file.
		/// </summary>
		private Boolean _bXmlFileNotCreated = true;	// true - если XML-файл настроек ещё не создан

		// для сохранения в настройках

		//---------------------- Main Window -------------------------
		private Size		szMainForm;
		private bool		bMainFormMaximized;
		private Point		ptMainFormLocation;

		//---------------------- METHODS -----------------------------
		/// <summary>
		/// Конструктор класса
		/// </summary>
		public Settings() 
		{	
			//--------------- Создаём настройки -------------
			strDir = UserSettingsLocation;
			// The defaults are set before the try block, so the window still gets a usable size
			// and position when loading throws.
			strFName = UserSettingsFile;

			DefInit();

			// A missing folder, an unreadable file or a corrupt file is only traced, never thrown.
			// The defaults from DefInit stay in effect.
			try
			{
				if (!Directory.Exists(strDir))
					Directory.CreateDirectory(strDir);

				apMgr = new AppSettings(strFName);
				LoadSettings();
				// This is reached only after AppSettings is built and Load succeeds.
				_bXmlFileNotCreated = false;
			}
			catch (Exception e)
			{
				Trace.WriteLine(e.Message);
			}
		}
		//------------------------------------------------------------

		/// <summary>
		/// Задаёт значения по умолчанию для параметров окон, списков и пр.
		/// </summary>
		private void DefInit()
		{
			szMainForm = new Size(800, 640);
			bMainFormMaximized = false;
			ptMainFormLocation = new Point(0, 0);
		}
		//------------------------------------------------------------

		/// <summary>
		/// Сохраняет настройки в XML-файл
		/// </summary>
		public void Save()
		{
			// если папки нет, тогда создаём
			if (!Directory.Exists(strDir))
				Directory.CreateDirectory(strDir);

			// Every value is copied into the manager first, so whichever Save overload runs below
			// writes the current values.
			SaveOnSettings();

			// если файл не создавался, то создаём, иначе - сохраняем как есть
			if (_bXmlFileNotCreated)
				apMgr.Save(strFName);
			else
				apMgr.Save();
		}
		//------------------------------------------------------------

		/// <summary>
		/// Имя файла настроек
		/// </summary>
		/// <returns></returns>
		public static string UserSettingsFile
		{
			get { return Path.Combine(UserSettingsLocation, "settings.xml"); }
		}
		//------------------------------------------------------------

		/// <summary>
		/// Возвращает полный путь к настройкам
		/// </summary>
		/// <returns>Полный путь</returns>
		public static string UserSettingsLocation
		{
			// SettingsFolderName is already a rooted path, so Path.Combine returns it unchanged.
			get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), SettingsFolderName); }
		}
		//------------------------------------------------------------

		/// <summary>
		/// Возвращает рабочую папку приложения
		/// </summary>
		public static string WorkDir
		{
			// Working files go in a subfolder of the per-user settings folder.
			get { return Path.Combine(UserSettingsLocation, "work"); }
		}
		//------------------------------------------------------------

		/// <summary>
		/// Возвращает папку настроек приложения
		/// </summary>
		private static string SettingsFolderName
		{
			get
			{
				string vendorFoldName = "\\Norberio";
				string execName = "\\" + Assembly.GetExecutingAssembly().GetName().Name;
				// The path is LocalApplicationData, then Norberio, then the executable's assembly
				// name. Each program built from this code therefore keeps its own settings.
				return Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + vendorFoldName + execName;
			}
		}
		//------------------------------------------------------------

		/// <summary>
		/// Загружает настройки из XML-файла
		/// </summary>
		private void LoadSettings()
		{
			if (apMgr != null)
			{
				// Load runs before the reads, so GetVal sees the file's contents and not an empty
				// store.
				apMgr.Load();
				LoadFromSettings();
			}
		}
		//------------------------------------------------------------

		/// <summary>
		/// Загружает настройки из класса AppSettings
		/// </summary>
		private void LoadFromSettings()				
		{
			//----------- Main Window -------------
			szMainForm = (Size)apMgr.GetVal(SectNames.MAIN_FORM, KeyNames.Size, szMainForm);
			// Each key missing from the file keeps the value already held, which is the DefInit
			// default. The casts assume the stored type matches.
			bMainFormMaximized = (bool)apMgr.GetVal(SectNames.MAIN_FORM, KeyNames.Maximized, bMainFormMaximized);
			ptMainFormLocation = (Point)apMgr.GetVal(SectNames.MAIN_FORM, KeyNames.Location, ptMainFormLocation);
		}
		//------------------------------------------------------------

		/// <summary>
		/// Сохраняет настройки в классе AppSettings
		/// </summary>
		private void SaveOnSettings()
		{
			// apMgr is null when the constructor failed before creating it. A fresh manager lets
			// Save still write a file.
			if (apMgr == null)
				apMgr = new AppSettings();

			// Everything is cleared first, so the file holds only the keys written below. Keys
			// that are no longer used are dropped.
			apMgr.RemoveAll();

			//-------------------------- Окна ---------------------------

			//----------- Main Window -------------
			apMgr.SetVal(SectNames.MAIN_FORM, KeyNames.Size,		szMainForm);
			apMgr.SetVal(SectNames.MAIN_FORM, KeyNames.Maximized,	bMainFormMaximized);
			apMgr.SetVal(SectNames.MAIN_FORM, KeyNames.Location,	ptMainFormLocation);
		}
		//------------------------------------------------------------


		/// <summary>
		/// Возвращает или задаёт поледний сохранённый размер Main Window
		/// </summary>
		/// <returns></returns>
		public Size MainFormSize
		{
			get { return szMainForm; }
			set { szMainForm = value; }
		}
		//------------------------------------------------------------

		/// <summary>
		/// Возвращает или задаёт последнее сохранённое состояние Main Window (Maximized)
		/// </summary>
		/// <returns></returns>
		public bool MainFormMaximized
		{
			get { return bMainFormMaximized; }
			set { bMainFormMaximized = value; }
		}
		//------------------------------------------------------------

		/// <summary>
		/// Возвращает или задаёт последнее сохранённое положение Main Window
		/// </summary>
		/// <returns></returns>
		public Point MainFormLocation
		{
			get { return ptMainFormLocation; }
			set { ptMainFormLocation = value; }
		}
		//------------------------------------------------------------
	}
}
