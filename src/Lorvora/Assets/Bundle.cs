using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Lorvora.Assets
{
	/** This is a class for reading and creating 'Bundles' These files store assets locally with minimal file overhead */
	public class Bundle
	{
        /** Creates a bundle with all files in a folder */
		public static void Create(string inputFolder, string outputFile)
		{
			inputFolder = inputFolder.Replace('/', Path.DirectorySeparatorChar);
			outputFile = outputFile.Replace('/', Path.DirectorySeparatorChar);
			string error = string.Empty;

            /** Our bundle is composed of this class structure */
            Meta metaData = new Meta();

            /** Mark down the time that we created this bundle for metadata purposes */
            metaData.createdDate = DateTime.Now.ToUniversalTime().ToLongDateString();
            Console.WriteLine("Creating bundle. Marking time as " + metaData.createdDate);

            using (FileStream fs = File.Open(outputFile, FileMode.Create))
			{
                long offset = 0;

                byte[] bytes = BitConverter.GetBytes(offset);
                fs.Write(bytes, 0, bytes.Length);

                List<string> assets = Directory.EnumerateFiles(inputFolder, "*", SearchOption.AllDirectories).ToList();

                string[] pathParts = inputFolder.Split(Path.DirectorySeparatorChar);
                string folderName = pathParts[pathParts.Length - 1];

                int relativePathOffset = inputFolder.Length;

                for (int inputFileIndex = 0; inputFileIndex < assets.Count; inputFileIndex++)
				{
					using (FileStream fs2 = File.Open(assets[inputFileIndex], FileMode.Open, FileAccess.Read, FileShare.Read))
					{
                        string relativePath = (folderName + assets[inputFileIndex].Substring(relativePathOffset)).Replace(Path.DirectorySeparatorChar, '\\');
                        Console.WriteLine(assets[inputFileIndex] + " is " + fs2.Length.ToString() + " bytes in length. Relative path " + relativePath);

                        /** Practically speaking, Unity can't ever really read in files more than 2GBs into memory. Report back errors in the file if this is encountered */
						if (fs2.Length < int.MaxValue)
						{
                            /** Start marking down the metaData later */
							Meta.Asset asset = new Meta.Asset();
							asset.st = fs.Position;
							asset.ed = fs2.Length;
							asset.p = relativePath;
							metaData.assets.Add(asset);

							/** Then bring all the bytes over from our target input file */
							byte[] results = new byte[fs2.Length];
							fs2.Read(results, 0, results.Length);
							fs.Write(results, 0, results.Length);
						}
						/** Will 'never be' supported */
						else {
							error += "Could not add file at path \""+assets[inputFileIndex]+"\". File size was too big. File size must not exceed 2 GB (2147483647 bytes)!\n";
						}
						fs2.Close();
					}
				}
				
				/** Next, write back the meta data */
				offset = fs.Position;
				string jsonString = JsonUtility.ToJson(metaData);
				byte[] jsonBytes = System.Text.Encoding.UTF8.GetBytes(jsonString);
				fs.Write(jsonBytes, 0, jsonBytes.Length);

                byte[] lastBytes = BitConverter.GetBytes(offset);
                fs.Seek(0, SeekOrigin.Begin);
                Console.WriteLine("Offset for meta data is " + offset.ToString());
                fs.Write(lastBytes, 0, lastBytes.Length);

                fs.Close();

				/* If any errors happened at all, put an "Error.Log" file in the working directory */
				if (error != string.Empty)
				{
					File.WriteAllText("Error.Log", error);
				}
			}
		}
		
        /** Extracts the bundle's files back to a folder */
		public static void Extract(string inputBundle, string outputFolder)
		{
			if (Directory.Exists(outputFolder))
			{
				Filef.ClearDirectory(outputFolder);
			}
			
			Bundle.Reader bundle = new Reader(inputBundle);
			for (int i = 0; i < bundle.assetCount; i++)
			{
				string path = bundle.GetAssets()[i].Replace('\\', Path.DirectorySeparatorChar);
				if (!IsInsideFolder(outputFolder, outputFolder + path))
					continue;
				string targetDirectory = Path.GetDirectoryName(outputFolder + path);
				if (!string.IsNullOrEmpty(targetDirectory))
					Directory.CreateDirectory(targetDirectory);
				using (FileStream fs = File.OpenWrite(outputFolder + path)) {
					byte[] result = bundle.GetAsset(path);
					fs.Write(result, 0, result.Length);
					fs.Close();
				}
			}
		}

		private static bool IsInsideFolder(string folder, string target)
		{
			string basePath = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder);
			bool folderIsDirectory = string.IsNullOrEmpty(folder)
				|| folder[folder.Length - 1] == Path.DirectorySeparatorChar
				|| folder[folder.Length - 1] == Path.AltDirectorySeparatorChar;
			if (folderIsDirectory && basePath[basePath.Length - 1] != Path.DirectorySeparatorChar && basePath[basePath.Length - 1] != Path.AltDirectorySeparatorChar)
				basePath += Path.DirectorySeparatorChar;
			string fullTarget = Path.GetFullPath(target);
			return fullTarget.Length > basePath.Length && fullTarget.StartsWith(basePath, StringComparison.Ordinal);
		}
		
		
		
        /** This object/class is used for loading an existing bundle into the current project */
		public class Reader
		{
			private Dictionary<string, Meta.Asset> assets;
			private List<string> assetPaths;
			private Meta metaData;
			public int assetCount { get { return metaData.assets.Count; } }
			private string bundlePath = string.Empty;

			public Reader(string path)
			{
				bundlePath = path;

                using (FileStream fs = File.Open(bundlePath, FileMode.Open, FileAccess.Read, FileShare.Read))
				{
                    long offset = 0;

                    /** Load the bundle header */
                    byte[] bytes = new byte[BitConverter.GetBytes(offset).Length];
                    fs.Read(bytes, 0, bytes.Length);
                    offset = BitConverter.ToInt64(bytes, 0);

                    /** Seek the stream over to the offset */
                    byte[] jsonBytes = new byte[fs.Length - offset];
                    fs.Seek(offset, SeekOrigin.Begin);
                    fs.Read(jsonBytes, 0, jsonBytes.Length);

                    /** Return the json string back into json data */
                    string jsonString = System.Text.Encoding.UTF8.GetString(jsonBytes);
                    metaData = JsonUtility.FromJson<Meta>(jsonString);

					/** Add all these files to our dictionary for quicker lookup. Also, hang on to our path list for easier retrieval*/
					assets = new Dictionary<string, Meta.Asset>();
					assetPaths = new List<string>();

					for (int i = 0; i < metaData.assets.Count; i++)
					{
						assets.Add(metaData.assets[i].p, metaData.assets[i]);
						assetPaths.Add(metaData.assets[i].p);
					}
				}
			}

            /** Loads an asset into memory as a byte array */
			public byte[] GetAsset(string fileName)
			{
                using (FileStream fs = File.Open(bundlePath, FileMode.Open, FileAccess.Read, FileShare.Read))
				{
					Meta.Asset asset = null;
					assets.TryGetValue(fileName.Replace("/", "\\"), out asset);

					if (asset == null)
						return null;

					fs.Seek(asset.st, SeekOrigin.Begin);

					byte[] result = new byte[asset.ed];
					fs.Read(result, 0, result.Length);

					return result;
				}
			}

            /** Displays the list of assets and their paths within the bundle */
			public List<string> GetAssets()
			{
				return assetPaths;
			}
		}


        /** This object is serialized to JSON inside the bundle; The layout of the bundle is written to disk first, then the metadata */
		[System.Serializable]
		private class Meta
		{
			public string createdDate = string.Empty;
			public List<Meta.Asset> assets = new List<Meta.Asset>();

			[System.Serializable]
			public class Asset
			{
				/** Each "Asset" has a unique file path, start position, and length */
				public long st, ed;
				public string p = string.Empty;
			}
		}
	}
}
