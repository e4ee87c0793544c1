// Stands in for the game's asset host (NetEnv.AssetURLBase, served by Server under /assets): the bundles are the
// folders under Resources/Assets/ that hold files, each one bundle named by its path (e.g. scenario/story/CH_0100, key
// "scenario^story^ch_0100"). GET /assets/manifest answers the manifest, raw-deflated text: a header line and one
// bundle a line (key, hash, crc, size, asset names, dependency keys, tab-separated) as
// AssetBundleCacheManager.parseAssetBundleManifest reads it; GET /assets/<key> answers the bundle's file: a zip of its
// folder's files, each entry named by its path under Resources/Assets/ (what the engine stand-in's AssetBundle opens).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;

namespace GameServer
{
    public sealed class AssetHost
    {
        private readonly Dictionary<string, byte[]> bundles = new Dictionary<string, byte[]>();
        private readonly byte[] manifest;
        private readonly List<string> served = new List<string>();

        public AssetHost(string assetsDir)
        {
            var text = new StringBuilder("key\thash\tcrc\tsize\tassets\tdependencies\n");
            string[] dirs = Directory.Exists(assetsDir) ? Directory.GetDirectories(assetsDir, "*", SearchOption.AllDirectories) : new string[0];
            foreach (string dir in dirs.OrderBy(d => d, StringComparer.Ordinal))
            {
                string[] files = Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal).ToArray();
                if (files.Length == 0)
                {
                    continue;
                }
                string path = Path.GetRelativePath(assetsDir, dir).Replace('\\', '/');
                byte[] zip = Zip(assetsDir, files);
                string key = path.Replace("/", "^").ToLowerInvariant();
                bundles[key] = zip;
                text.Append(string.Join("\t", key, Convert.ToHexString(MD5.HashData(zip)).ToLowerInvariant(), Crc32(zip).ToString(),
                    zip.Length.ToString(), string.Join(",", files.Select(Path.GetFileNameWithoutExtension)), string.Empty)).Append('\n');
            }
            var deflated = new MemoryStream();
            using (var deflate = new DeflateStream(deflated, CompressionLevel.Optimal))
            {
                byte[] bytes = Encoding.UTF8.GetBytes(text.ToString());
                deflate.Write(bytes, 0, bytes.Length);
            }
            manifest = deflated.ToArray();
        }

        /// <summary>The paths under /assets/ answered so far (manifest, then bundle keys), in order.</summary>
        public IReadOnlyList<string> Served
        {
            get
            {
                lock (served)
                {
                    return served.ToArray();
                }
            }
        }

        /// <summary>Answers GET /assets/&lt;name&gt;: the manifest or a bundle's file; 404 for any other name.</summary>
        internal void Serve(string name, HttpListenerResponse response)
        {
            name = Uri.UnescapeDataString(name);
            byte[] bytes;
            if (name == "manifest")
            {
                bytes = manifest;
            }
            else if (!bundles.TryGetValue(name, out bytes))
            {
                response.StatusCode = 404;
                response.Close();
                return;
            }
            lock (served)
            {
                served.Add(name);
            }
            response.ContentType = "application/octet-stream";
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.Close();
        }

        /// <summary>The files in one zip, each under its path below the assets folder, dated as the file is.</summary>
        private static byte[] Zip(string assetsDir, string[] files)
        {
            var stream = new MemoryStream();
            using (var zip = new ZipArchive(stream, ZipArchiveMode.Create, true))
            {
                foreach (string file in files)
                {
                    ZipArchiveEntry entry = zip.CreateEntry(Path.GetRelativePath(assetsDir, file).Replace('\\', '/'));
                    entry.LastWriteTime = File.GetLastWriteTime(file);
                    using (Stream to = entry.Open())
                    {
                        byte[] bytes = File.ReadAllBytes(file);
                        to.Write(bytes, 0, bytes.Length);
                    }
                }
            }
            return stream.ToArray();
        }

        private static long Crc32(byte[] bytes)
        {
            var crc = new ICSharpCode.SharpZipLib.Checksum.Crc32();
            crc.Update(bytes);
            return crc.Value;
        }
    }
}
