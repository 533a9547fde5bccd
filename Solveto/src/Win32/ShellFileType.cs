/*
 * Reads Windows file-association data from HKEY_CLASSES_ROOT and builds file dialog filter
 * strings. FindProgramPathFromApplication pulls the executable path out of an application's open
 * command. GetFileExtensions scans the root keys that start with a dot for a matching file type
 * name. The Append helpers join entries with '|' into the display|pattern pairs the filter format
 * expects.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using Microsoft.Win32;
using Solveto.Properties;

namespace Solveto.Win32
{
	[SuppressMessage("Microsoft.Naming", "CA1724:TypeNamesShouldNotMatchNamespaces")]
	public class ShellFileType
	{
		public static string FindProgramPathFromApplication(string exeFileName)
		{
			var key = "Applications\\" + exeFileName + "\\shell\\open\\command";
			using (var keyObject = Registry.ClassesRoot.OpenSubKey(key))
			{
				if (null != keyObject)
				{
					var command = keyObject.GetValue(null) as string;
					if (!string.IsNullOrEmpty(command))
					{
						int filePathStart, filePathEnd;
						// A quoted command yields the text up to the closing quote: "C:\a b\x.exe"
						// %1 gives C:\a b\x.exe. An unquoted command ends at the first space, or
						// at the end of the string if there is no space.
						if ('\"' == command[0])
						{
							filePathStart = 1;
							filePathEnd = command.IndexOf('\"', filePathStart);
						}
						else
						{
							filePathStart = 0;
							filePathEnd = command.IndexOf(' ');
							if (filePathEnd < 0)
							{
								filePathEnd = command.Length;
							}
						}
						// Negative only when an opening quote has no closing quote.
						if (0 <= filePathEnd)
						{
							var filePath = command.Substring(filePathStart, filePathEnd - filePathStart);
							return filePath;
						}
						Logging.Fail("Broken registry {0}", command);
					}
				}
			}
			return null;
		}

		public static string AllFilesFilterString { get { return Resources.FileTypeAllFilesFilter; } }

		public static void AppendFileDialogFilter(StringBuilder filter, string displayName, string extensions)
		{
			if (0 < filter.Length)
			{
				filter.Append("|");
			}
			filter.Append(displayName);
			filter.Append(" (");
			filter.Append(extensions);
			// Produces, for example, Text (*.txt)|*.txt: the pattern is shown in the label and
			// repeated as the filter.
			filter.Append(")|");
			filter.Append(extensions);
		}

		public static void AppendFileDialogFilterAllFiles(StringBuilder filter)
		{
			if (0 < filter.Length)
			{
				filter.Append("|");
			}
			filter.Append(Resources.FileTypeAllFilesFilter);
		}

		public static void GetFileExtensions(StringBuilder extensions, string fileTypeName)
		{
			foreach (var extension in GetFileExtensions(fileTypeName))
			{
				Logging.Assert(extension.StartsWith("."), extension);
				if (0 < extensions.Length)
				{
					extensions.Append(";");
				}
				// Extensions are joined as *.txt;*.log.
				extensions.Append("*");
				extensions.Append(extension);
			}
		}

		public static IEnumerable<string> GetFileExtensions(string fileTypeName)
		{
			// Being an iterator, this scan runs only as the caller enumerates, and all root key
			// names are read up front.
			using (var root = Registry.ClassesRoot)
			{
				var entryNames = root.GetSubKeyNames();
				foreach (var entryName in entryNames)
				{
					if (entryName.StartsWith("."))
					{
						using (var entry = root.OpenSubKey(entryName))
						{
							var actualFileTypeName = entry.GetValue(null) as string;
							if (null != actualFileTypeName && String.Equals(actualFileTypeName, fileTypeName, StringComparison.OrdinalIgnoreCase))
							{
								yield return entryName;
							}
						}
					}
				}
			}
		}
	}
}
