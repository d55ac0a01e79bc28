using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography;
using System.Text;

namespace Aether.Sources;

/// <summary>
/// The local account shown in the sidebar and on the account page.
/// </summary>
[DataContract]
public class LocalAccount
{
	[DataMember]
	public string Username { get; set; }

	/// <summary>
	/// SHA-256 of the UTF-8 password, as lowercase hex. The password itself is never stored.
	/// </summary>
	[DataMember]
	public string PasswordHash { get; set; }
}

/// <summary>
/// Keeps the local account in account.json under the user's application data folder.
/// </summary>
public static class AuthLoader
{
	private static string AccountPath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Aether", "account.json");

	private static readonly DataContractJsonSerializer Serializer = new DataContractJsonSerializer(typeof(LocalAccount));

	/// <summary>
	/// Before anything is saved, the account is named after the system user.
	/// </summary>
	public static LocalAccount Load()
	{
		if (!File.Exists(AccountPath))
			return new LocalAccount { Username = Environment.UserName, PasswordHash = "" };
		using var stream = File.OpenRead(AccountPath);
		return (LocalAccount)Serializer.ReadObject(stream);
	}

	public static void Save(string username, string password)
	{
		using var sha = SHA256.Create();
		byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(password));
		var account = new LocalAccount
		{
			Username = username,
			PasswordHash = BitConverter.ToString(hash).Replace("-", "").ToLowerInvariant()
		};
		Directory.CreateDirectory(Path.GetDirectoryName(AccountPath));
		using var stream = File.Create(AccountPath);
		Serializer.WriteObject(stream, account);
	}
}
