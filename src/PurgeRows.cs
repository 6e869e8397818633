using System;
using System.IO;
using System.Xml;
using System.Windows.Forms;

class PurgeRows
{
	[STAThread]
	static void Main(string[] args)
	{
		string targetPath = "";
		try 
		{
			if (args.Length > 0) {
				targetPath = args[0];
			} else {
				// use default directory of this utility
				System.String startupPath = Application.ExecutablePath;
				FileInfo exeFile = new FileInfo(startupPath);
				targetPath = exeFile.DirectoryName + "\\DALDEVAN_Wood_Schedules\\ShearPanels";
			}
			DirectoryInfo di = new DirectoryInfo(targetPath);
			FileInfo[] files = di.GetFiles("*.xml");
			PurgeRows p = new PurgeRows();
			foreach(FileInfo f in files) {
				try {
					p.RemoveBadRows(f.FullName);
				} catch (Exception e) {
					Console.Error.WriteLine(f.FullName + ": " + e.Message);
					Environment.ExitCode = 1;
				}
			}
		} catch (Exception e) {
			Console.Error.WriteLine(e.Message);
			Environment.ExitCode = 1;
		}
	}

	private void RemoveBadRows(string fileName)
	{
		bool writeOut = false;
		XmlTextReader reader = new XmlTextReader(fileName);
		// With no resolver, external DTDs and entities are not fetched while loading.
		reader.XmlResolver = null;
		XmlDocument doc = new XmlDocument();
		doc.Load(reader);
		reader.Close();
		XmlNode nodeRoot = doc.DocumentElement;
		XmlNamespaceManager spaceMgr = new XmlNamespaceManager(doc.NameTable);
		spaceMgr.AddNamespace("o", "urn:schemas-microsoft-com:office:office");
		spaceMgr.AddNamespace("x", "urn:schemas-microsoft-com:office:excel");
		spaceMgr.AddNamespace("ss", "urn:schemas-microsoft-com:office:spreadsheet");
		// A file without a Worksheet/Table has no rows to purge and is left alone.
		XmlNode nodeTable = nodeRoot.SelectSingleNode("ss:Worksheet/ss:Table", spaceMgr);
		if (nodeTable == null) return;
		XmlNodeList nodeListRows = nodeTable.SelectNodes("ss:Row", spaceMgr);
		if (nodeListRows.Count > 0) 
		{
			for (int iRow=0; iRow<nodeListRows.Count; iRow ++) 
			{
				XmlNodeList nodeListData = nodeListRows[iRow].SelectNodes("ss:Cell/ss:Data", spaceMgr);
				if (nodeListData.Count > 0) 
				{
					// Only the row's first Data element is tested; rows with no Data cells are
					// kept.
					if (nodeListData[0].InnerText.EndsWith("_W")) 
					{
						writeOut = true;
						nodeTable.RemoveChild(nodeListRows[iRow]);
					}
				}
			}
		}
		if (writeOut) 
		{
			FileInfo fileMarks = new FileInfo(fileName);
			string backupFilename = fileName + ".BAK";
			// CopyTo throws if a .BAK file already exists, so an earlier backup is never overwritten;
			// Main reports this file, left unsaved, and goes on with the next.
			fileMarks.CopyTo(backupFilename);
			// A null encoding writes UTF-8.
			XmlTextWriter writer = new XmlTextWriter(fileName, null);
			doc.Save(writer);
			writer.Close();
		}
	}
}
