/*
 * Builds a fresh FormContainer for every test, pointing XDG_CONFIG_HOME at a temporary folder and
 * AETHER_UPDATE_URL at an HttpListener that serves whatever _manifest holds. Both variables are
 * set before the form is constructed, so it picks them up. Controls are found by walking the
 * control tree and matching text, width or docking, and Pump advances the WinForms message loop
 * until a condition holds. Protected event handlers are invoked through reflection to simulate
 * clicks and hovers.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Aether.Sources;
using Xunit;

namespace Aether.Sources.Tests;

/// <summary>
/// Drives FormContainer as Program.Main builds it, under Mono and Xvfb. The account is kept in a
/// fresh folder, and the update check reads a manifest served by the test itself.
/// </summary>
public class FormContainerTests : IDisposable
{
	/// <summary>
	/// The process id in the folder name keeps concurrent test processes apart.
	/// </summary>
	private static readonly string ConfigHome = Path.Combine(Path.GetTempPath(), "aether-settings-tests-" + Process.GetCurrentProcess().Id);

	private readonly HttpListener _server = new HttpListener();
	private readonly string _manifestUrl;
	/// <summary>
	/// The default version equals the build's 1.0.0, so by default there is no update.
	/// </summary>
	private string _manifest = "{\"version\":\"1.0.0\",\"notes\":\"\"}";
	private readonly FormContainer _form;

	public FormContainerTests()
	{
		Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", ConfigHome);
		if (Directory.Exists(ConfigHome))
			Directory.Delete(ConfigHome, true);
		// The port is derived from the process id; for example, pid 4321 gives 18321.
		int port = 18000 + Process.GetCurrentProcess().Id % 1000;
		_manifestUrl = "http://localhost:" + port + "/version.json";
		_server.Prefixes.Add("http://localhost:" + port + "/");
		_server.Start();
		// Serve reads _manifest for each request, so a test that changes the field changes the
		// next response.
		ThreadPool.QueueUserWorkItem(_ => Serve());
		Environment.SetEnvironmentVariable("AETHER_UPDATE_URL", _manifestUrl);
		_form = new FormContainer();
		_form.Show();
		// Pump's do-while runs the message loop once even when the condition is already true,
		// letting the shown form process its first events.
		Pump(() => true);
	}

	public void Dispose()
	{
		_form.Dispose();
		_server.Close();
		Environment.SetEnvironmentVariable("AETHER_UPDATE_URL", null);
	}

	private void Serve()
	{
		while (_server.IsListening)
		{
			try
			{
				// GetContext blocks until a request arrives. Stop or Close makes it throw, which
				// ends the loop.
				HttpListenerContext context = _server.GetContext();
				byte[] body = Encoding.UTF8.GetBytes(_manifest);
				context.Response.ContentType = "application/json";
				context.Response.OutputStream.Write(body, 0, body.Length);
				context.Response.Close();
			}
			catch (Exception)
			{
				return;
			}
		}
	}

	/// <summary>
	/// Depth-first: each control comes before its children.
	/// </summary>
	private static IEnumerable<Control> All(Control root) => root.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));

	private IEnumerable<T> Find<T>() where T : Control => All(_form).OfType<T>();

	private Control WithText(string text) => All(_form).First(c => c.Text == text);

	private bool Shows(string text) => All(_form).Any(c => c.Visible && c.Text == text);

	/// <summary>
	/// Calling protected handlers such as OnClick raises the event without real input.
	/// </summary>
	private static void Raise(Control control, string handler) =>
		typeof(Control).GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { EventArgs.Empty });

	/// <summary>
	/// Pump stops at the timeout without failing, so callers assert on the result afterwards.
	/// </summary>
	private static void Pump(Func<bool> done, int timeoutMs = 8000)
	{
		var watch = Stopwatch.StartNew();
		do
		{
			Application.DoEvents();
			Thread.Sleep(10);
		} while (!done() && watch.ElapsedMilliseconds < timeoutMs);
	}

	/// <summary>
	/// Sidebar labels may carry leading spaces or a bullet, which are trimmed before comparing.
	/// </summary>
	private Button NavButton(string label) => Find<Button>().First(b => b.Text.TrimStart(' ', '•') == label);

	/// <summary>
	/// The page host is the first child of the Fill-docked control, and the page title is nested
	/// two levels inside it.
	/// </summary>
	private Control CenterHost() => _form.Controls.Cast<Control>().First(c => c.Dock == DockStyle.Fill).Controls[0];

	private string PageTitle() => CenterHost().Controls[0].Controls[0].Text;

	[Fact]
	public void StartOpensTheUpdatePageWithSidebarAccountAndSearch()
	{
		Assert.Equal("Browser - 設定", _form.Text);
		Assert.Equal("Browser Update", PageTitle());
		// Nine buttons with the sidebar width of 248 are expected.
		Assert.Equal(9, Find<Button>().Count(b => b.Width == 248));
		Assert.Contains(Find<Label>(), l => l.Text == Environment.UserName + "\nローカル アカウント");
		Assert.Equal("設定の検索", Find<TextBox>().First().PlaceholderText);
		Assert.Equal(Sources.Container.BgSelected, NavButton("Browser Update").BackColor);
	}

	[Fact]
	public void SidebarEntriesOpenTheirPagesAndMoveTheHighlight()
	{
		var pages = new Dictionary<string, string>
		{
			["システム"] = "Browser バージョン: 1.0.0",
			["ネットワークとインターネット"] = "プロキシ、DNS、セキュリティで保護された接続",
			["個人用設定"] = "テーマ、新しいタブのレイアウト、アクセント カラー",
			["アプリ"] = "既定のブラウザー設定と拡張機能",
			["時刻と言語"] = "表示言語、スペル チェック、翻訳設定",
			["ゲーム"] = "リソース セーバーとゲーム パフォーマンス最適化",
			["プライバシーとセキュリティ"] = "トラッキング防止、Cookie、サイトごとのアクセス許可",
		};
		foreach (var page in pages)
		{
			var previous = All(CenterHost()).ToList();
			NavButton(page.Key).PerformClick();
			// The page that was shown is disposed, not left behind.
			Pump(() => previous.All(c => c.IsDisposed), 2000);
			Assert.All(previous, c => Assert.True(c.IsDisposed));
			Assert.Equal(page.Key, PageTitle());
			Assert.Contains(Find<Label>(), l => l.Text.EndsWith(page.Value));
			Assert.Equal(Sources.Container.BgSelected, NavButton(page.Key).BackColor);
			Assert.Equal(1, Find<Button>().Count(b => b.BackColor == Sources.Container.BgSelected));
		}
		NavButton("システム").PerformClick();
		Assert.Contains(Find<Label>(), l => l.Text == $"OS: {Environment.OSVersion}\nBrowser バージョン: 1.0.0");

		// The 120-wide button leads back to the update page.
		Find<Button>().First(b => b.Width == 120).PerformClick();
		Assert.Equal("Browser Update", PageTitle());
		Assert.Equal(Sources.Container.BgSelected, NavButton("Browser Update").BackColor);

		// The 248×54 panel opens the account page when clicked.
		Raise(Find<Panel>().First(p => p.Width == 248 && p.Height == 54), "OnClick");
		Assert.Equal("アカウント", PageTitle());
		Assert.Equal(Sources.Container.BgSelected, NavButton("アカウント").BackColor);
	}

	private string CheckForUpdates()
	{
		var check = (Button)WithText("更新プログラムのチェック");
		var watch = Stopwatch.StartNew();
		check.PerformClick();
		Assert.False(check.Visible);
		Assert.True(Shows("更新プログラムを確認しています..."));
		Pump(() => check.Visible);
		// The check takes at least 1.4 s before the button reappears.
		Assert.True(watch.ElapsedMilliseconds >= 1400);
		return check.Text;
	}

	[Fact]
	public void UpdateCheckShowsANewerVersionWithItsNotes()
	{
		_manifest = "{\"version\":\"1.2.0\",\"notes\":\"速度の改善\"}";
		Assert.Equal("今すぐダウンロードして更新", CheckForUpdates());
		Assert.True(Shows("新しいバージョン (1.2.0) が利用可能です"));
		Assert.True(Shows("速度の改善"));
	}

	[Fact]
	public void UpdateCheckFindsNothingNewerUnreachableOrMalformed()
	{
		Assert.Equal("更新プログラムのチェック", CheckForUpdates());
		Assert.True(Shows("最新の状態です"));

		// A malformed manifest and, below, a stopped server both fall back to the up-to-date
		// message.
		_manifest = "not a manifest";
		Assert.Equal("更新プログラムのチェック", CheckForUpdates());
		Assert.True(Shows("最新の状態です"));

		_server.Stop();
		Assert.Equal("更新プログラムのチェック", CheckForUpdates());
		Assert.True(Shows("最新の状態です"));
	}

	[Theory]
	[InlineData("1.0.0", false)]
	[InlineData("1.0.1", true)]
	[InlineData("0.9.9", false)]
	[InlineData("2.0", true)]
	public void UpdateServiceComparesTheManifestVersionWithThisBuild(string version, bool newer)
	{
		_manifest = "{\"version\":\"" + version + "\",\"notes\":\"n\"}";
		// The answer follows _manifest rather than the URL passed in, so AETHER_UPDATE_URL from
		// the constructor is the one requested. "2.0" counts as newer even though it has fewer
		// parts.
		var (hasUpdate, manifest) = new UpdateService("http://unused.invalid/").CheckForUpdatesAsync().Result;
		Assert.Equal(newer, hasUpdate);
		Assert.Equal(version, manifest.version);
	}

	[Fact]
	public void PauseUpdatesShowsTheDateAndResumes()
	{
		var combo = Find<ComboBox>().Single();
		for (int weeks = 1; weeks <= 3; weeks++)
		{
			// Index i pauses for i+1 weeks, shown as the date 7·(i+1) days ahead.
			combo.SelectedIndex = weeks - 1;
			string until = DateTime.Now.AddDays(7 * weeks).ToString("yyyy/MM/dd");
			Assert.True(Shows("更新プログラムは " + until + " まで一時停止しています"));
		}
		((Button)WithText("更新の再開")).PerformClick();
		Assert.True(Shows("最新の状態です"));
		Assert.Equal(3, combo.SelectedIndex);

		combo.SelectedIndex = 0;
		combo.SelectedIndex = 3;
		Assert.True(Shows("最新の状態です"));
		Assert.True(Shows("更新プログラムのチェック"));
	}

	[Fact]
	public void UpdateHistoryOpensFromTheCardAndTheArrowAndGoesBack()
	{
		// Both the card and its ">" arrow open the history page.
		Raise(WithText("更新の履歴").Parent, "OnClick");
		Assert.Equal("Browser Update > 更新の履歴", All(_form).First(c => c.Text.Contains("更新の履歴") && c is Label l && l.Font.Size >= 20).Text);
		((Button)WithText("← Browser Update に戻る")).PerformClick();
		Assert.Equal("Browser Update", PageTitle());

		Raise(WithText("更新の履歴").Parent.Controls.Cast<Control>().First(c => c.Text == ">"), "OnClick");
		Assert.True(Shows("バージョン 1.0.0 初期リリース"));
	}

	[Fact]
	public void AccountSaveStoresTheNameAndHashAndUpdatesBothLabels()
	{
		NavButton("アカウント").PerformClick();
		var boxes = Find<TextBox>().Where(t => t.Width == 240).ToList();
		boxes[0].Text = "tester";
		boxes[1].Text = "secret";
		// This timer closes any other open form every 50 ms, so a window opened by the save cannot
		// block PerformClick.
		var closer = new System.Windows.Forms.Timer { Interval = 50 };
		closer.Tick += (_, _) =>
		{
			foreach (Form open in Application.OpenForms.Cast<Form>().Where(f => f != _form).ToList())
				open.Close();
		};
		closer.Start();
		((Button)WithText("アカウント情報を保存")).PerformClick();
		closer.Stop();

		Assert.True(Shows("tester"));
		Assert.True(Shows("tester\nローカル アカウント"));
		LocalAccount saved = AuthLoader.Load();
		Assert.Equal("tester", saved.Username);
		using var sha = SHA256.Create();
		// Only the lowercase hex SHA-256 of the UTF-8 password is stored, and the file never holds
		// the plain text.
		Assert.Equal(BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes("secret"))).Replace("-", "").ToLowerInvariant(), saved.PasswordHash);
		Assert.DoesNotContain("secret", File.ReadAllText(Path.Combine(ConfigHome, "Aether", "account.json")));

		NavButton("システム").PerformClick();
		NavButton("アカウント").PerformClick();
		Assert.Equal("tester", Find<TextBox>().First(t => t.Width == 240).Text);
		// A new form reads the saved account and shows the name in its label.
		using var restarted = new FormContainer();
		Assert.Contains(All(restarted).OfType<Label>(), l => l.Text == "tester\nローカル アカウント");
	}

	[Fact]
	public void HoverGrowsTheRoundedOutlineAndShrinksBack()
	{
		Control card = WithText("更新の履歴").Parent;
		float Width()
		{
			using Graphics g = card.CreateGraphics();
			return card.Region.GetBounds(g).Width;
		}
		Raise(card, "OnMouseEnter");
		// Hover grows the card's region to 1.015 times its width; for example, a 400-pixel card
		// grows to 406. The wait accepts 1.014 so the animation can finish.
		Pump(() => Width() >= card.Width * 1.014f, 2000);
		Assert.Equal(Math.Round(card.Width * 1.015f), Width(), 0);
		Raise(card, "OnMouseLeave");
		Pump(() => Width() <= card.Width, 2000);
		Assert.Equal(card.Width, Width());
	}
}
