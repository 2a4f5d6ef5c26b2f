// Stands in for the editor's asset bundle build: each bundle folder as one file, LZMA-packed with its manifest and the bundle info under the names BundleManager fetches.
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;

public static class Program
{
    // ROOT holds Assets/ and AssetBundles/; OUT (default: ROOT's streaming assets) gets the packed files.
    public static int Main(string[] args)
    {
        string root = args[0];
        string streaming = Path.Combine(root, "Assets", "StreamingAssets");
        string output = args.Length > 1 ? args[1] : Path.Combine(streaming, BundleManager.AssetBundlesOutputPath);
        BaseData.AppData config = BundleManager.Deserialize<BaseData.AppData>(Path.Combine(streaming, BundleManager.AppConfig));
        string platform = config.info.runtimePlatform;
        string source = Path.Combine(root, BundleManager.AssetBundlesOutputPath, platform);
        BundleManager.BundleInfoData info = BundleManager.Deserialize<BundleManager.BundleInfoData>(Path.Combine(source, BundleManager.AssetBundlesInfo));
        // The manifest bundle is fetched like the others.
        info.itemList = info.itemList.Append(new BundleManager.BundleInfoItem { index = info.itemList.Length, name = platform, version = 1 }).ToArray();
        string temp = Path.Combine(output, "pack.temp");
        Directory.CreateDirectory(output);
        foreach (BundleManager.BundleInfoItem item in info.itemList)
        {
            string[] assets = Directory.GetFiles(Path.Combine(source, item.name)).Select(Path.GetFileName).OrderBy(f => f, StringComparer.Ordinal).ToArray();
            // The bundle file: a zip of the folder's files, with a fixed time so that equal folders give equal files.
            using (ZipArchive zip = new ZipArchive(File.Create(temp), ZipArchiveMode.Create))
            {
                foreach (string asset in assets)
                {
                    ZipArchiveEntry entry = zip.CreateEntry(asset);
                    entry.LastWriteTime = new DateTimeOffset(2000, 1, 1, 0, 0, 0, TimeSpan.Zero);
                    using (Stream s = entry.Open())
                    {
                        s.Write(File.ReadAllBytes(Path.Combine(source, item.name, asset)));
                    }
                }
            }
            item.crc = Utils.CalcCRC(temp);
            string file = Path.Combine(output, item.name);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            Utils.CompressFileLZMA(temp, file + item.crc);
            File.WriteAllText(temp, "CRC: " + item.crc + "\nAssets:\n" + string.Concat(assets.Select(a => "- " + a + "\n")));
            Utils.CompressFileLZMA(temp, file + ".manifest" + item.crc);
        }
        BundleManager.Serialize<BundleManager.BundleInfoData>(info, temp);
        Utils.CompressFileLZMA(temp, Path.Combine(output, BundleManager.AssetBundlesInfo + config.info.appVersion.Split('.')[3]));
        File.Delete(temp);
        return 0;
    }
}
