/*
 * Builds one process-wide list of allowed file extensions, each lowercase and without a leading
 * dot. The list is a public static field that the static constructor fills once, before the field
 * is first read. The runtime runs that constructor a single time, so every caller sees the same
 * list instance. Nothing here exposes any other member or any lookup logic.
 */
using Thrift;
using Thrift.Collections;
using System.Collections.Generic;
using Thrift.Protocol;
using Thrift.Transport;

namespace BelleLin
{
	/// <summary>
	/// A static class cannot be instantiated, so the list is reached only through the type name.
	/// </summary>
	public static class ax_supported_file_extensionsConstants
	{
		/// <summary>
		/// The field is public and not readonly, so any code can replace the reference or add and
		/// remove entries, and that change is seen everywhere in the process. A
		/// List&lt;string&gt;.Contains check uses the default ordinal string comparison, so the
		/// caller must pass the extension lowercase and without its dot. For example, "jpg"
		/// matches, but "JPG" and ".jpg", the form Path.GetExtension returns, do not.
		/// </summary>
		public static List<string> AX_ALLOWED_EXTENSIONS;
		
		/// <summary>
		/// The runtime calls this static constructor before the first access to
		/// AX_ALLOWED_EXTENSIONS. If it throws, the type stays unusable for the rest of the
		/// process.
		/// </summary>
		static ax_supported_file_extensionsConstants()
		{
			// A new list is created on each run of this constructor, and that happens only once
			// per process. The entries are then appended in order, so index positions follow the
			// order of these calls.
			AX_ALLOWED_EXTENSIONS = new List<string>();
			AX_ALLOWED_EXTENSIONS.Add("3g2");
			AX_ALLOWED_EXTENSIONS.Add("3gp");
			AX_ALLOWED_EXTENSIONS.Add("ai");
			AX_ALLOWED_EXTENSIONS.Add("as");
			AX_ALLOWED_EXTENSIONS.Add("as3");
			AX_ALLOWED_EXTENSIONS.Add("asm");
			AX_ALLOWED_EXTENSIONS.Add("avi");
			AX_ALLOWED_EXTENSIONS.Add("bat");
			AX_ALLOWED_EXTENSIONS.Add("bmp");
			AX_ALLOWED_EXTENSIONS.Add("boxnote");
			AX_ALLOWED_EXTENSIONS.Add("c");
			AX_ALLOWED_EXTENSIONS.Add("cc");
			AX_ALLOWED_EXTENSIONS.Add("cmake");
			AX_ALLOWED_EXTENSIONS.Add("cpp");
			AX_ALLOWED_EXTENSIONS.Add("cr2");
			AX_ALLOWED_EXTENSIONS.Add("crw");
			AX_ALLOWED_EXTENSIONS.Add("cs");
			AX_ALLOWED_EXTENSIONS.Add("css");
			AX_ALLOWED_EXTENSIONS.Add("csv");
			AX_ALLOWED_EXTENSIONS.Add("cxx");
			AX_ALLOWED_EXTENSIONS.Add("dcm");
			AX_ALLOWED_EXTENSIONS.Add("dicm");
			AX_ALLOWED_EXTENSIONS.Add("dicom");
			AX_ALLOWED_EXTENSIONS.Add("diff");
			AX_ALLOWED_EXTENSIONS.Add("dng");
			AX_ALLOWED_EXTENSIONS.Add("doc");
			AX_ALLOWED_EXTENSIONS.Add("docx");
			AX_ALLOWED_EXTENSIONS.Add("dwg");
			AX_ALLOWED_EXTENSIONS.Add("eps");
			AX_ALLOWED_EXTENSIONS.Add("erb");
			AX_ALLOWED_EXTENSIONS.Add("flv");
			AX_ALLOWED_EXTENSIONS.Add("gdoc");
			AX_ALLOWED_EXTENSIONS.Add("gif");
			AX_ALLOWED_EXTENSIONS.Add("groovy");
			AX_ALLOWED_EXTENSIONS.Add("gsheet");
			AX_ALLOWED_EXTENSIONS.Add("gslide");
			AX_ALLOWED_EXTENSIONS.Add("gslides");
			AX_ALLOWED_EXTENSIONS.Add("h");
			AX_ALLOWED_EXTENSIONS.Add("haml");
			AX_ALLOWED_EXTENSIONS.Add("heic");
			AX_ALLOWED_EXTENSIONS.Add("hh");
			AX_ALLOWED_EXTENSIONS.Add("htm");
			AX_ALLOWED_EXTENSIONS.Add("html");
			AX_ALLOWED_EXTENSIONS.Add("idml");
			AX_ALLOWED_EXTENSIONS.Add("indd");
			AX_ALLOWED_EXTENSIONS.Add("indt");
			AX_ALLOWED_EXTENSIONS.Add("inx");
			AX_ALLOWED_EXTENSIONS.Add("java");
			AX_ALLOWED_EXTENSIONS.Add("jpeg");
			AX_ALLOWED_EXTENSIONS.Add("jpg");
			AX_ALLOWED_EXTENSIONS.Add("js");
			AX_ALLOWED_EXTENSIONS.Add("json");
			AX_ALLOWED_EXTENSIONS.Add("less");
			AX_ALLOWED_EXTENSIONS.Add("log");
			AX_ALLOWED_EXTENSIONS.Add("m");
			AX_ALLOWED_EXTENSIONS.Add("m2ts");
			AX_ALLOWED_EXTENSIONS.Add("m2v");
			AX_ALLOWED_EXTENSIONS.Add("m4v");
			AX_ALLOWED_EXTENSIONS.Add("make");
			AX_ALLOWED_EXTENSIONS.Add("md");
			AX_ALLOWED_EXTENSIONS.Add("mkv");
			AX_ALLOWED_EXTENSIONS.Add("ml");
			AX_ALLOWED_EXTENSIONS.Add("mm");
			AX_ALLOWED_EXTENSIONS.Add("mov");
			AX_ALLOWED_EXTENSIONS.Add("mp4");
			AX_ALLOWED_EXTENSIONS.Add("mpeg");
			AX_ALLOWED_EXTENSIONS.Add("mpg");
			AX_ALLOWED_EXTENSIONS.Add("msg");
			AX_ALLOWED_EXTENSIONS.Add("mts");
			AX_ALLOWED_EXTENSIONS.Add("nef");
			AX_ALLOWED_EXTENSIONS.Add("odp");
			AX_ALLOWED_EXTENSIONS.Add("ods");
			AX_ALLOWED_EXTENSIONS.Add("odt");
			AX_ALLOWED_EXTENSIONS.Add("ogg");
			AX_ALLOWED_EXTENSIONS.Add("pdf");
			AX_ALLOWED_EXTENSIONS.Add("php");
			AX_ALLOWED_EXTENSIONS.Add("pl");
			AX_ALLOWED_EXTENSIONS.Add("plist");
			AX_ALLOWED_EXTENSIONS.Add("png");
			AX_ALLOWED_EXTENSIONS.Add("ppt");
			AX_ALLOWED_EXTENSIONS.Add("pptx");
			AX_ALLOWED_EXTENSIONS.Add("properties");
			AX_ALLOWED_EXTENSIONS.Add("ps");
			AX_ALLOWED_EXTENSIONS.Add("psd");
			AX_ALLOWED_EXTENSIONS.Add("py");
			AX_ALLOWED_EXTENSIONS.Add("qt");
			AX_ALLOWED_EXTENSIONS.Add("raf");
			AX_ALLOWED_EXTENSIONS.Add("raw");
			AX_ALLOWED_EXTENSIONS.Add("rb");
			AX_ALLOWED_EXTENSIONS.Add("rst");
			AX_ALLOWED_EXTENSIONS.Add("rtf");
			AX_ALLOWED_EXTENSIONS.Add("sass");
			AX_ALLOWED_EXTENSIONS.Add("scala");
			AX_ALLOWED_EXTENSIONS.Add("scm");
			AX_ALLOWED_EXTENSIONS.Add("script");
			AX_ALLOWED_EXTENSIONS.Add("sh");
			AX_ALLOWED_EXTENSIONS.Add("sml");
			AX_ALLOWED_EXTENSIONS.Add("sql");
			AX_ALLOWED_EXTENSIONS.Add("svg");
			AX_ALLOWED_EXTENSIONS.Add("tga");
			AX_ALLOWED_EXTENSIONS.Add("tif");
			AX_ALLOWED_EXTENSIONS.Add("tiff");
			AX_ALLOWED_EXTENSIONS.Add("ts");
			AX_ALLOWED_EXTENSIONS.Add("tsv");
			AX_ALLOWED_EXTENSIONS.Add("txt");
			AX_ALLOWED_EXTENSIONS.Add("vi");
			AX_ALLOWED_EXTENSIONS.Add("vim");
			AX_ALLOWED_EXTENSIONS.Add("webdoc");
			AX_ALLOWED_EXTENSIONS.Add("webp");
			AX_ALLOWED_EXTENSIONS.Add("wmv");
			AX_ALLOWED_EXTENSIONS.Add("wpd");
			AX_ALLOWED_EXTENSIONS.Add("xbd");
			AX_ALLOWED_EXTENSIONS.Add("xdw");
			AX_ALLOWED_EXTENSIONS.Add("xhtml");
			AX_ALLOWED_EXTENSIONS.Add("xls");
			AX_ALLOWED_EXTENSIONS.Add("xlsm");
			AX_ALLOWED_EXTENSIONS.Add("xlsx");
			AX_ALLOWED_EXTENSIONS.Add("xml");
			AX_ALLOWED_EXTENSIONS.Add("xsd");
			AX_ALLOWED_EXTENSIONS.Add("xsl");
			// This is the last of 121 entries, all distinct. A new extension only needs one more
			// Add call, written lowercase and without a dot, so that it matches the format of the
			// rest.
			AX_ALLOWED_EXTENSIONS.Add("yaml");
		}
	}
}
