/*
 * Names the Font Awesome 4 font family and font file, and gives one static string per icon holding
 * that icon's single character. A control shows an icon by setting FontFamily to
 * FontAwesome.FontFamily and Text to one of these strings, as the search-listing buttons do with
 * FAInfo and FABook. The icon appears only when that font is loaded under this family name. The
 * fields are static but not readonly, so any code can reassign them for the whole app.
 */
using System;

namespace TorroTec.Public
{
	/// <summary>
	/// A struct holding only static members; its instances carry no data.
	/// </summary>
	public struct FontAwesome
	{
		// Font Awesome 4
		public static String FontFamily = "FontAwesome";

		/// <summary>
		/// File name of the TrueType font that holds these glyphs.
		/// </summary>
		public static String Filename = "fontawesome-webfont.ttf";

		/// <summary>
		/// Each icon field holds exactly one character; the names follow the Font Awesome 4 icon
		/// names in Pascal case.
		/// </summary>
		public static String FA500px = "\uF26E";
		public static String FAAmazon = "\uF270";
		public static String FAArchive = "\uF187";
		public static String FAAreaChart = "\uF1FE";
		public static String FAArrows = "\uF047";
		public static String FAArrowsH = "\uF07E";
		public static String FAArrowsV = "\uF07D";
		public static String FABarChart = "\uF080";
		public static String FABarcode = "\uF02A";
		public static String FABook = "\uF02D";
		public static String FABuilding = "\uF1AD";
		public static String FACalendar = "\uF073";
		public static String FACartArrowDown = "\uF218";
		public static String FACheck = "\uF00C";
		public static String FACheckCircle = "\uF058";
		public static String FACheckSquareO = "\uF046";
		public static String FACommentO = "\uF0E5";
		public static String FACommentsO = "\uF0E6";
		public static String FADatabase = "\uF1C0";
		public static String FADownload = "\uF019";
		public static String FAEnvelope = "\uF0E0";
		public static String FAEraser = "\uF12D";
		public static String FAFileImageO = "\uF1C5";
		public static String FAFilesO = "\uF0C5";
		public static String FAFilter = "\uF0B0";
		public static String FAFlag = "\uF024";
		public static String FAGears = "\uF085";
		public static String FAGlobe = "\uF0AC";
		public static String FAHome = "\uF015";
		public static String FAIndustry = "\uF275";
		public static String FAInfo = "\uF129";
		public static String FAKey = "\uF084";
		public static String FALanguage = "\uF1AB";
		public static String FAMapMarker = "\uF041";
		public static String FAMinus = "\uF068";
		public static String FAMobilePhone = "\uF10B";
		public static String FAMoney = "\uF0D6";
		public static String FAPaintBrush = "\uF1FC";
		public static String FAPlus = "\uF067";
		public static String FASearch = "\uF002";
		public static String FASearchPlus = "\uF00E";
		public static String FAShoppingBasket = "\uF291";
		public static String FAShoppingCart = "\uF07A";
		public static String FASignOut = "\uF08B";
		public static String FASitemap = "\uF0E8";
		public static String FATimes = "\uF00D";
		public static String FATimesCircle = "\uF057";
		public static String FATrash = "\uF1F8";
		public static String FATruck = "\uF0D1";
		public static String FAUpload = "\uF093";
		public static String FAUser = "\uF007";
		public static String FAUsers = "\uF0C0";
		public static String FAVenusMars = "\uF228";
	}
}
