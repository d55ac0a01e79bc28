using System;
using System.IO;
using System.Net.Http;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Threading.Tasks;

namespace Aether.Sources;

/// <summary>
/// The version manifest the update server publishes as JSON: {"version": "1.1.0", "notes": "..."}.
/// </summary>
[DataContract]
public class UpdateManifest
{
	[DataMember]
	public string version;

	[DataMember]
	public string notes;
}

/// <summary>
/// Reads the update server's manifest and compares its version with this build's.
/// </summary>
public class UpdateService
{
	/// <summary>
	/// The version of this build, shown on the System page and the update history.
	/// </summary>
	public static readonly Version CurrentVersion = new Version(1, 0, 0);

	private readonly string _manifestUrl;

	/// <summary>
	/// The setting AETHER_UPDATE_URL, where it is set, takes the place of the given address.
	/// </summary>
	public UpdateService(string manifestUrl)
	{
		_manifestUrl = Environment.GetEnvironmentVariable("AETHER_UPDATE_URL") ?? manifestUrl;
	}

	/// <summary>
	/// An unreachable server or a malformed manifest counts as no update and gives no manifest.
	/// </summary>
	public async Task<(bool HasUpdate, UpdateManifest Manifest)> CheckForUpdatesAsync()
	{
		try
		{
			using var client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
			string json = await client.GetStringAsync(_manifestUrl).ConfigureAwait(false);
			using var stream = new MemoryStream(Encoding.UTF8.GetBytes(json));
			var manifest = (UpdateManifest)new DataContractJsonSerializer(typeof(UpdateManifest)).ReadObject(stream);
			return (new Version(manifest.version) > CurrentVersion, manifest);
		}
		catch (Exception)
		{
			return (false, null);
		}
	}
}
