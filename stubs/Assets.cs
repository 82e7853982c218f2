// A stand-in for the Unity engine, not the engine: downloads, asset bundles and lightmaps, with
// the members that the scripts in src/ call. A bundle here is a zip archive of PNG images.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;

namespace UnityEngine {
	public static class Caching {
		public static bool ready => true;
	}

	public sealed class WWW : IDisposable {
		static readonly Dictionary<(string, int), byte[]> cache = new Dictionary<(string, int), byte[]>();
		byte[] data;
		AssetBundle bundle;

		// null on success, else the reason
		public string error { get; private set; }

		// file: and http: URLs; done when it returns
		public static WWW LoadFromCacheOrDownload(string url, int version) {
			var www = new WWW();
			try {
				if (!cache.TryGetValue((url, version), out www.data)) {
					www.data = url.StartsWith("file:") ? File.ReadAllBytes(new Uri(url).LocalPath) : new HttpClient().GetByteArrayAsync(url).Result;
					cache[(url, version)] = www.data;
				}
			} catch (Exception e) {
				www.error = (e.InnerException ?? e).Message;
			}
			return www;
		}

		public AssetBundle assetBundle => bundle ??= data == null ? null : new AssetBundle(data);
		public void Dispose() { data = null; }
	}

	public sealed class AssetBundle : Object {
		// bundles loaded and not unloaded, which the host shows
		public static int loaded { get; internal set; }
		readonly Object[] assets;

		// one texture per entry, named after it without its extension, its size read from the PNG header
		internal AssetBundle(byte[] zip) {
			using var archive = new ZipArchive(new MemoryStream(zip));
			assets = archive.Entries.Select(entry => {
				var header = new byte[24];
				using (var stream = entry.Open()) stream.ReadExactly(header);
				return (Object)new Texture2D(BinaryPrimitives.ReadInt32BigEndian(header.AsSpan(16)), BinaryPrimitives.ReadInt32BigEndian(header.AsSpan(20))) {
					name = Path.GetFileNameWithoutExtension(entry.Name)
				};
			}).ToArray();
			loaded++;
		}

		public Object[] LoadAll() => assets;
		public void Unload(bool unloadAllLoadedObjects) { loaded--; }
	}

	public sealed class LightmapData {
		public Texture2D lightmapFar, lightmapNear;
	}

	public static class LightmapSettings {
		public static LightmapData[] lightmaps;
	}
}
