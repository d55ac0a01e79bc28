/*
 * Builds a settings window with a fixed sidebar on the left and a scrolling content area that
 * shows one page at a time, centred in a host panel. Every sidebar entry is registered through
 * AddNavItem: a click marks that entry as active with SelectNav and then rebuilds its page with
 * one of the Show methods. Each Show method calls ClearPage first, fills a new top-down
 * FlowLayoutPanel, adds it to _centerHost and re-centres the host. ApplyRoundedHover gives
 * controls a rounded clip region and an animated outline on hover. The account page saves through
 * AuthLoader and updates the sidebar label, while the update page drives UpdateService.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Aether.Sources;

public class FormContainer : Form
{
	private readonly string _appName;

	/// <summary>
	/// One update checker is created per window and shared by every rebuilt update page.
	/// </summary>
	private readonly UpdateService _updater;

	/// <summary>
	/// Scrollable area that fills the space beside the sidebar and holds only _centerHost.
	/// </summary>
	private readonly Panel _contentArea;

	/// <summary>
	/// Holds the current page as its only child. ClearPage empties it before each Show method adds
	/// a new page.
	/// </summary>
	private readonly Panel _centerHost;

	/// <summary>
	/// Kept as a field so that saving on the account page can rewrite the sidebar name without
	/// rebuilding the sidebar.
	/// </summary>
	private readonly Label _sidebarUserLabel;

	/// <summary>
	/// One selector per navigation item, in the order they were added. The position in this list is
	/// the index that AddNavItem returns and SelectNav uses.
	/// </summary>
	private readonly List<Action<bool>> _navSelectors = new();

	public FormContainer(string appName = "Browser")
	{
		_appName = appName;
		_updater = new UpdateService("https://example.com/version.json");
		Text = _appName + " - 設定";
		Icon = LoadAppIcon();
		Size = new Size(1280, 780);
		MinimumSize = new Size(960, 620);
		StartPosition = FormStartPosition.CenterScreen;
		BackColor = Sources.Container.BgWindow;
		FlowLayoutPanel sidebar = new FlowLayoutPanel
		{
			Dock = DockStyle.Left,
			Width = 264,
			FlowDirection = FlowDirection.TopDown,
			WrapContents = false,
			Padding = new Padding(6, 10, 6, 12),
			BackColor = Sources.Container.BgWindow
		};
		// The icon may be null. The button text below then uses an arrow glyph instead of leading
		// spaces that leave room for the image.
		Image backIcon = Sources.Container.LoadSvgIcon("back.svg", 14, Sources.Container.TextPrimary);

		Button backButton = new Button
		{
			Text = backIcon != null ? "     設定" : "←   設定",
			Image = backIcon,
			ImageAlign = ContentAlignment.MiddleLeft,
			Padding = new Padding(8, 0, 0, 0),
			Width = 120,
			Height = 30,
			FlatStyle = FlatStyle.Flat,
			BackColor = Color.Transparent,
			ForeColor = Sources.Container.TextPrimary,
			TextAlign = ContentAlignment.MiddleLeft,
			Font = new Font("Yu Gothic UI", 8.5f),
			Margin = new Padding(8, 0, 8, 12),
			Cursor = Cursors.Hand
		};
		backButton.FlatAppearance.BorderSize = 0;
		backButton.FlatAppearance.MouseOverBackColor = Sources.Container.BgHover;
		// ApplyRoundedHover also forces flat styling and sets the hover back colour to the
		// button's own, so the hover colour set just above is overwritten.
		ApplyRoundedHover(backButton, 10, 1.04f);
		sidebar.Controls.Add(backButton);
		LocalAccount localAccount = AuthLoader.Load();
		Panel profilePanel = new Panel
		{
			Width = 248,
			Height = 54,
			Margin = new Padding(8, 0, 8, 12),
			Cursor = Cursors.Hand
		};
		Panel avatar = Sources.Container.CreateRoundAvatar(44);
		avatar.Location = new Point(4, 5);
		_sidebarUserLabel = new Label
		{
			Text = localAccount.Username + "\nローカル アカウント",
			Font = new Font("Yu Gothic UI", 8.5f, FontStyle.Regular),
			ForeColor = Sources.Container.TextSecondary,
			AutoSize = true,
			Location = new Point(56, 10)
		};
		profilePanel.Controls.Add(avatar);
		profilePanel.Controls.Add(_sidebarUserLabel);
		sidebar.Controls.Add(profilePanel);
		Panel searchWrap = new Panel
		{
			Width = 240,
			Height = 34,
			BackColor = Sources.Container.BgSearch,
			Margin = new Padding(10, 0, 10, 12)
		};
		// The border is drawn one pixel inside the width and height so that its right and bottom
		// edges fall inside the panel.
		searchWrap.Paint += delegate(object? s, PaintEventArgs e)
		{
			e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
			using GraphicsPath path = CreateRoundPath(new Rectangle(0, 0, searchWrap.Width - 1, searchWrap.Height - 1), 16);
			using Pen pen = new Pen(Sources.Container.BorderCard);
			e.Graphics.DrawPath(pen, path);
		};
		TextBox searchBox = new TextBox
		{
			PlaceholderText = "設定の検索",
			BorderStyle = BorderStyle.None,
			Width = 200,
			Location = new Point(12, 9),
			BackColor = Sources.Container.BgSearch,
			ForeColor = Sources.Container.TextPrimary,
			Font = new Font("Yu Gothic UI", 9f)
		};
		PictureBox searchIcon = new PictureBox
		{
			Size = new Size(16, 16),
			SizeMode = PictureBoxSizeMode.Zoom,
			Image = Sources.Container.LoadSvgIcon("search.svg", 16, Sources.Container.TextSecondary),
			Location = new Point(216, 9)
		};
		searchWrap.Controls.Add(searchBox);
		searchWrap.Controls.Add(searchIcon);
		ApplyRoundedHover(searchWrap, 16, 1.02f);
		sidebar.Controls.Add(searchWrap);
		// Each call appends a button below the previous one and returns its index: System gets 0
		// and the update item gets 8.
		AddNavItem(sidebar, "System.svg", "システム", delegate
		{
			ShowSimpleSection("システム", "System.svg", $"OS: {Environment.OSVersion}\n{_appName} バージョン: {UpdateService.CurrentVersion}");
		});
		AddNavItem(sidebar, "network.svg", "ネットワークとインターネット", delegate
		{
			ShowSimpleSection("ネットワークとインターネット", "network.svg", "プロキシ、DNS、セキュリティで保護された接続");
		});
		AddNavItem(sidebar, "kojinyousettings.svg", "個人用設定", delegate
		{
			ShowSimpleSection("個人用設定", "kojinyousettings.svg", "テーマ、新しいタブのレイアウト、アクセント カラー");
		});
		AddNavItem(sidebar, "apps.svg", "アプリ", delegate
		{
			ShowSimpleSection("アプリ", "apps.svg", "既定のブラウザー設定と拡張機能");
		});
		int accountIndex = AddNavItem(sidebar, "account.svg", "アカウント", delegate
		{
			ShowAccountView();
		});
		AddNavItem(sidebar, "clockandlanguage.svg", "時刻と言語", delegate
		{
			ShowSimpleSection("時刻と言語", "clockandlanguage.svg", "表示言語、スペル チェック、翻訳設定");
		});
		AddNavItem(sidebar, "games.svg", "ゲーム", delegate
		{
			ShowSimpleSection("ゲーム", "games.svg", "リソース セーバーとゲーム パフォーマンス最適化");
		});
		AddNavItem(sidebar, "Privacy.svg", "プライバシーとセキュリティ", delegate
		{
			ShowSimpleSection("プライバシーとセキュリティ", "Privacy.svg", "トラッキング防止、Cookie、サイトごとのアクセス許可");
		});
		int updateIndex = AddNavItem(sidebar, "update.svg", _appName + " Update", delegate
		{
			ShowUpdateView();
		});
		// The back button does not leave the window; it selects the update item and shows the
		// update page.
		backButton.Click += delegate
		{
			SelectNav(updateIndex);
			ShowUpdateView();
		};
		// Only a click on the panel's own surface is handled here; the avatar and label receive
		// their own click events.
		profilePanel.Click += delegate
		{
			SelectNav(accountIndex);
			ShowAccountView();
		};
		_contentArea = new Panel
		{
			Dock = DockStyle.Fill,
			AutoScroll = true,
			BackColor = Sources.Container.BgWindow
		};
		_centerHost = new Panel
		{
			Width = 820,
			AutoSize = true,
			Padding = new Padding(10, 28, 10, 40),
			BackColor = Sources.Container.BgWindow
		};
		_contentArea.Controls.Add(_centerHost);
		_contentArea.Resize += delegate
		{
			CenterContentHost();
		};
		// WinForms docks controls from the last added to the first, so the sidebar, added after
		// this, takes its left strip first and the content area fills what remains.
		Controls.Add(_contentArea);
		Controls.Add(sidebar);
		// The window opens on the update page with that item highlighted.
		SelectNav(updateIndex);
		ShowUpdateView();
		CenterContentHost();
	}

	private void CenterContentHost()
	{
		// Centres the host but keeps at least 32 px on the left. A client width of 1000 gives
		// (1000 − 820) / 2 = 90; a width of 850 gives 15, which is raised to 32.
		int x = Math.Max(32, (_contentArea.ClientSize.Width - _centerHost.Width) / 2);
		_centerHost.Location = new Point(x, 0);
	}

	/// <summary>
	/// Takes the shown page off the host and disposes it once the event that switched pages is
	/// over, since that event may come from a control of the page itself.
	/// </summary>
	private void ClearPage()
	{
		Control[] page = _centerHost.Controls.Cast<Control>().ToArray();
		_centerHost.Controls.Clear();
		if (page.Length > 0)
		{
			BeginInvoke(new Action(delegate
			{
				foreach (Control control in page)
				{
					DisposeControls(control);
					control.Dispose();
				}
			}));
		}
	}

	/// <summary>
	/// Disposes the controls under the parent with the fonts they were given; their hover timers
	/// go with them. A control that shows its parent's font leaves that font alone.
	/// </summary>
	private static void DisposeControls(Control parent)
	{
		foreach (Control control in parent.Controls.Cast<Control>().ToArray())
		{
			DisposeControls(control);
			Font font = control.Font;
			control.Dispose();
			if (font != parent.Font)
			{
				font.Dispose();
			}
		}
	}

	/// <summary>
	/// The index is read before the selector is added, so it equals the selector's position in
	/// _navSelectors. The click handler captures it to highlight its own item before opening the
	/// page.
	/// </summary>
	private int AddNavItem(FlowLayoutPanel sidebar, string svgFileName, string label, Action onOpen)
	{
		int index = _navSelectors.Count;
		Button btn = Sources.Container.CreateNavButton(svgFileName, label, delegate
		{
			SelectNav(index);
			onOpen();
		}, out var selector);
		_navSelectors.Add(selector);
		ApplyRoundedHover(btn);
		sidebar.Controls.Add(btn);
		return index;
	}

	private void SelectNav(int activeIndex)
	{
		// Each selector is told whether its item is the active one, so exactly one entry is
		// highlighted when the index is in range and none when it is not.
		for (int i = 0; i < _navSelectors.Count; i++)
		{
			_navSelectors[i](i == activeIndex);
		}
	}

	private void ShowUpdateView()
	{
		// Every page is rebuilt from scratch. The previous page is disposed, not kept.
		ClearPage();
		FlowLayoutPanel page = new FlowLayoutPanel
		{
			Width = 800,
			AutoSize = true,
			FlowDirection = FlowDirection.TopDown,
			WrapContents = false
		};
		page.Controls.Add(new Label
		{
			Text = _appName + " Update",
			Font = new Font("Yu Gothic UI", 21f, FontStyle.Bold),
			ForeColor = Sources.Container.TextPrimary,
			AutoSize = true,
			Margin = new Padding(0, 0, 0, 26)
		});
		Panel statusPanel = new Panel
		{
			Width = 800,
			Height = 76,
			Margin = new Padding(0, 0, 0, 22)
		};
		PictureBox statusIcon = new PictureBox
		{
			Size = new Size(46, 46),
			SizeMode = PictureBoxSizeMode.Zoom,
			Image = Sources.Container.LoadSvgIcon("update.svg", 46, Sources.Container.AccentBlue),
			Location = new Point(4, 12)
		};
		Label statusTitle = new Label
		{
			Text = "最新の状態です",
			Font = new Font("Yu Gothic UI", 10.5f, FontStyle.Bold),
			ForeColor = Sources.Container.TextPrimary,
			AutoSize = true,
			Location = new Point(66, 12)
		};
		Label statusSub = new Label
		{
			Text = $"最終チェック日時: 今日、{DateTime.Now:HH:mm}",
			Font = new Font("Yu Gothic UI", 8.5f),
			ForeColor = Sources.Container.TextSecondary,
			AutoSize = true,
			Location = new Point(66, 38)
		};
		// Declared before the lambdas so they can capture both variables; the button and combo box
		// are assigned further down.
		Button actionBtn = null;
		ComboBox pauseCombo = null;
		// Switches the status area between the paused and unpaused texts and icons, and sets the
		// action button's caption. The click handler later reads that caption to decide what a
		// click does.
		Action<bool, string> applyPauseState = delegate(bool paused, string untilText)
		{
			if (actionBtn != null)
			{
				if (paused)
				{
					statusIcon.Image = Sources.Container.LoadSvgIcon("update-disabled.svg", 46, Sources.Container.TextSecondary);
					statusTitle.Text = "更新プログラムは " + untilText + " まで一時停止しています";
					statusSub.Text = "一時停止中は新しい更新プログラムを確認またはインストールしません。";
					actionBtn.Visible = true;
					actionBtn.Enabled = true;
					actionBtn.Text = "更新の再開";
				}
				else
				{
					statusIcon.Image = Sources.Container.LoadSvgIcon("update.svg", 46, Sources.Container.AccentBlue);
					statusTitle.Text = "最新の状態です";
					statusSub.Text = $"最終チェック日時: 今日、{DateTime.Now:HH:mm}";
					actionBtn.Visible = true;
					actionBtn.Enabled = true;
					actionBtn.Text = "更新プログラムのチェック";
				}
			}
		};
		// The button's caption selects its behaviour: the resume caption clears the pause, and any
		// other caption runs an update check.
		actionBtn = Sources.Container.CreatePrimaryButton("更新プログラムのチェック", async delegate(object? s, EventArgs e)
		{
			Button button = (Button)s;
			if (button.Text == "更新の再開")
			{
				if (pauseCombo != null && pauseCombo.Items.Count > 0)
				{
					// Selecting the last item, the no-pause entry, raises SelectedIndexChanged,
					// which already applies the unpaused state. The explicit call below also
					// covers the case where the index does not change.
					pauseCombo.SelectedIndex = pauseCombo.Items.Count - 1;
				}
				applyPauseState(false, null);
			}
			else
			{
				// The button stays hidden while the check runs, so it cannot be clicked again
				// during the check.
				button.Visible = false;
				statusTitle.Text = "更新プログラムを確認しています...";
				statusSub.Text = "";
				// The check is started before the delay and awaited after it, so the two run
				// together. The checking text stays visible for at least 1.4 s, or longer if the
				// check is slower.
				Task<(bool HasUpdate, UpdateManifest Manifest)> checkTask = _updater.CheckForUpdatesAsync();
				await Task.Delay(1400);
				(bool HasUpdate, UpdateManifest Manifest) result = await checkTask;
				// An update is reported only when there is also a manifest to read the version and
				// notes from.
				if (result.HasUpdate && result.Manifest != null)
				{
					statusTitle.Text = "新しいバージョン (" + result.Manifest.version + ") が利用可能です";
					statusSub.Text = result.Manifest.notes;
					button.Text = "今すぐダウンロードして更新";
					button.Visible = true;
					button.Enabled = true;
				}
				else
				{
					statusTitle.Text = "最新の状態です";
					statusSub.Text = $"最終チェック日時: 今日、{DateTime.Now:HH:mm}";
					button.Text = "更新プログラムのチェック";
					button.Visible = true;
					button.Enabled = true;
				}
			}
		}, 175);
		actionBtn.Location = new Point(625, 18);
		ApplyRoundedHover(actionBtn, 16, 1.05f);
		statusPanel.Controls.Add(statusIcon);
		statusPanel.Controls.Add(statusTitle);
		statusPanel.Controls.Add(statusSub);
		statusPanel.Controls.Add(actionBtn);
		page.Controls.Add(statusPanel);
		page.Controls.Add(new Label
		{
			Text = "その他のオプション",
			Font = new Font("Yu Gothic UI", 10f, FontStyle.Bold),
			ForeColor = Sources.Container.TextPrimary,
			AutoSize = true,
			Margin = new Padding(0, 0, 0, 10)
		});
		Panel toggle = Sources.Container.CreatePillToggle(initialState: true);
		Panel autoUpdateCard = Sources.Container.CreateSettingCard("利用可能になったらすぐに最新の更新プログラムを入手する", "セキュリティ以外の最新の更新プログラム、修正、機能強化がロールアウトされたら、いち早く入手しましょう。", toggle, 800, 68, "update.svg");
		ApplyRoundedHover(autoUpdateCard, 14, 1.015f);
		page.Controls.Add(autoUpdateCard);
		pauseCombo = new ComboBox
		{
			Width = 155,
			DropDownStyle = ComboBoxStyle.DropDownList,
			Font = new Font("Yu Gothic UI", 8.5f),
			BackColor = Sources.Container.BgCard
		};
		// Indexes 0 to 2 pause for one, two or three weeks; index 3 is the no-pause entry.
		pauseCombo.Items.AddRange(["1 週間一時停止する", "2 週間一時停止する", "3 週間一時停止する", "停止しない"]);
		// Set before the handler is attached, so building the page does not call applyPauseState.
		pauseCombo.SelectedIndex = 3;
		pauseCombo.SelectedIndexChanged += delegate
		{
			// Index 0, 1 or 2 pauses until 7, 14 or 21 days from now, formatted as year/month/day.
			// Any other index, including −1, resumes updates.
			if (pauseCombo.SelectedIndex == 0)
			{
				applyPauseState(true, DateTime.Now.AddDays(7).ToString("yyyy/MM/dd"));
			}
			else if (pauseCombo.SelectedIndex == 1)
			{
				applyPauseState(true, DateTime.Now.AddDays(14).ToString("yyyy/MM/dd"));
			}
			else if (pauseCombo.SelectedIndex == 2)
			{
				applyPauseState(true, DateTime.Now.AddDays(21).ToString("yyyy/MM/dd"));
			}
			else
			{
				applyPauseState(false, null);
			}
		};
		Panel pauseCard = Sources.Container.CreateSettingCard("更新の一時停止", "", pauseCombo, 800, 54, "update-disabled.svg");
		ApplyRoundedHover(pauseCard, 14, 1.015f);
		page.Controls.Add(pauseCard);
		Label historyArrow = new Label
		{
			Text = ">",
			ForeColor = Sources.Container.TextSecondary,
			AutoSize = true,
			Cursor = Cursors.Hand
		};
		Panel historyCard = Sources.Container.CreateSettingCard("更新の履歴", "", historyArrow, 800, 52, "clockandlanguage.svg");
		historyCard.Cursor = Cursors.Hand;
		// Both the card and its arrow label are wired, because a click on the label goes to the
		// label and not to the card.
		historyCard.Click += delegate
		{
			ShowUpdateHistoryView();
		};
		historyArrow.Click += delegate
		{
			ShowUpdateHistoryView();
		};
		ApplyRoundedHover(historyCard, 14, 1.015f);
		page.Controls.Add(historyCard);
		Panel advancedCard = Sources.Container.CreateSettingCard("詳細オプション", "配信の最適化、オプションの更新プログラム、その他の更新設定", new Label
		{
			Text = ">",
			ForeColor = Sources.Container.TextSecondary,
			AutoSize = true
		}, 800, 68, "System.svg");
		ApplyRoundedHover(advancedCard, 14, 1.015f);
		page.Controls.Add(advancedCard);
		_centerHost.Controls.Add(page);
		CenterContentHost();
	}

	/// <summary>
	/// Sub-page of the update page with no sidebar item of its own. The highlighted item is left
	/// unchanged, and its back button rebuilds the update page.
	/// </summary>
	private void ShowUpdateHistoryView()
	{
		ClearPage();
		FlowLayoutPanel page = new FlowLayoutPanel
		{
			Width = 800,
			AutoSize = true,
			FlowDirection = FlowDirection.TopDown,
			WrapContents = false
		};
		Button backButton = new Button
		{
			Text = "← " + _appName + " Update に戻る",
			AutoSize = true,
			FlatStyle = FlatStyle.Flat,
			ForeColor = Sources.Container.AccentBlue,
			BackColor = Color.Transparent,
			Cursor = Cursors.Hand,
			Margin = new Padding(0, 0, 0, 8)
		};
		backButton.FlatAppearance.BorderSize = 0;
		backButton.Click += delegate
		{
			ShowUpdateView();
		};
		ApplyRoundedHover(backButton, 10, 1.04f);
		page.Controls.Add(backButton);
		page.Controls.Add(new Label
		{
			Text = _appName + " Update > 更新の履歴",
			Font = new Font("Yu Gothic UI", 20f, FontStyle.Bold),
			ForeColor = Sources.Container.TextPrimary,
			AutoSize = true,
			Margin = new Padding(0, 0, 0, 20)
		});
		Panel releaseCard = Sources.Container.CreateSettingCard("バージョン 1.0.0 初期リリース", "ローカルアカウント認証と自動アップデート基盤を搭載", new Label
		{
			Text = "インストール済み",
			ForeColor = Sources.Container.TextSecondary,
			AutoSize = true
		}, 800, 68, "update.svg");
		ApplyRoundedHover(releaseCard, 14, 1.015f);
		page.Controls.Add(releaseCard);
		_centerHost.Controls.Add(page);
		CenterContentHost();
	}

	/// <summary>
	/// Reads the account again each time it is shown, so the fields reflect the last save rather
	/// than the values loaded at startup.
	/// </summary>
	private void ShowAccountView()
	{
		ClearPage();
		FlowLayoutPanel page = new FlowLayoutPanel
		{
			Width = 800,
			AutoSize = true,
			FlowDirection = FlowDirection.TopDown,
			WrapContents = false
		};
		page.Controls.Add(new Label
		{
			Text = "アカウント",
			Font = new Font("Yu Gothic UI", 21f, FontStyle.Bold),
			ForeColor = Sources.Container.TextPrimary,
			AutoSize = true,
			Margin = new Padding(0, 0, 0, 20)
		});
		LocalAccount localAccount = AuthLoader.Load();
		Panel heroPanel = new Panel
		{
			Width = 800,
			Height = 88,
			Margin = new Padding(0, 0, 0, 18)
		};
		Panel avatar = Sources.Container.CreateRoundAvatar(76);
		avatar.Location = new Point(4, 6);
		Label lblHeroName = new Label
		{
			Text = localAccount.Username,
			Font = new Font("Yu Gothic UI", 12f, FontStyle.Bold),
			ForeColor = Sources.Container.TextPrimary,
			AutoSize = true,
			Location = new Point(96, 14)
		};
		Label lblHeroRole = new Label
		{
			Text = "ローカル アカウント\n管理者",
			Font = new Font("Yu Gothic UI", 8.5f),
			ForeColor = Sources.Container.TextSecondary,
			AutoSize = true,
			Location = new Point(96, 40)
		};
		heroPanel.Controls.Add(avatar);
		heroPanel.Controls.Add(lblHeroName);
		heroPanel.Controls.Add(lblHeroRole);
		page.Controls.Add(heroPanel);
		TextBox userTxt = new TextBox
		{
			Text = localAccount.Username,
			Width = 240,
			Font = new Font("Yu Gothic UI", 9.5f)
		};
		TextBox passTxt = new TextBox
		{
			PlaceholderText = "新しいパスワード",
			UseSystemPasswordChar = true,
			Width = 240,
			Font = new Font("Yu Gothic UI", 9.5f)
		};
		Panel userCard = Sources.Container.CreateSettingCard("ユーザーの情報 (Username)", "ローカルアカウントの表示名を変更します", userTxt, 800, 68, "account.svg");
		ApplyRoundedHover(userCard, 14, 1.015f);
		page.Controls.Add(userCard);
		// The password box starts empty, so saving without typing passes an empty string to
		// AuthLoader.Save.
		Panel passwordCard = Sources.Container.CreateSettingCard("サインイン オプション (Password)", "パスワードはSHA-256でハッシュ化してローカルに保存されます", passTxt, 800, 68, "Privacy.svg");
		ApplyRoundedHover(passwordCard, 14, 1.015f);
		page.Controls.Add(passwordCard);
		Button saveButton = Sources.Container.CreatePrimaryButton("アカウント情報を保存", delegate
		{
			// After saving, the hero label and the sidebar label are updated in place from the
			// text box instead of being reloaded from storage.
			AuthLoader.Save(userTxt.Text, passTxt.Text);
			lblHeroName.Text = userTxt.Text;
			_sidebarUserLabel.Text = userTxt.Text + "\nローカル アカウント";
			MessageBox.Show("ローカルアカウントを保存しました。", _appName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
		}, 185);
		saveButton.Margin = new Padding(0, 14, 0, 0);
		ApplyRoundedHover(saveButton, 16, 1.05f);
		page.Controls.Add(saveButton);
		_centerHost.Controls.Add(page);
		CenterContentHost();
	}

	/// <summary>
	/// Page for sections that have no settings of their own: a heading and one card, passed null
	/// for its trailing control.
	/// </summary>
	private void ShowSimpleSection(string title, string svgFileName, string detail)
	{
		ClearPage();
		FlowLayoutPanel page = new FlowLayoutPanel
		{
			Width = 800,
			AutoSize = true,
			FlowDirection = FlowDirection.TopDown,
			WrapContents = false
		};
		page.Controls.Add(new Label
		{
			Text = title,
			Font = new Font("Yu Gothic UI", 21f, FontStyle.Bold),
			ForeColor = Sources.Container.TextPrimary,
			AutoSize = true,
			Margin = new Padding(0, 0, 0, 22)
		});
		Panel card = Sources.Container.CreateSettingCard(title, detail, null, 800, 68, svgFileName);
		ApplyRoundedHover(card, 14, 1.015f);
		page.Controls.Add(card);
		_centerHost.Controls.Add(page);
		CenterContentHost();
	}

	/// <summary>
	/// Builds a closed path from four quarter arcs, one at each corner: top-left, top-right,
	/// bottom-right, then bottom-left. The diameter has a floor of 2, so a radius of 0 still gives
	/// a valid arc.
	/// </summary>
	private static GraphicsPath CreateRoundPath(Rectangle rect, int radius)
	{
		GraphicsPath path = new GraphicsPath();
		int diameter = Math.Max(2, radius * 2);
		path.AddArc(rect.X, rect.Y, diameter, diameter, 180f, 90f);
		path.AddArc(rect.Right - diameter, rect.Y, diameter, diameter, 270f, 90f);
		path.AddArc(rect.Right - diameter, rect.Bottom - diameter, diameter, diameter, 0f, 90f);
		path.AddArc(rect.X, rect.Bottom - diameter, diameter, diameter, 90f, 90f);
		path.CloseFigure();
		return path;
	}

	/// <summary>
	/// Looks in a sources/ico folder next to the executable first, then in one three directories
	/// above it. Returns null if neither file exists.
	/// </summary>
	private static Icon LoadAppIcon()
	{
		string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sources", "ico", "aether.ico");
		if (File.Exists(path))
		{
			return new Icon(path);
		}
		string fullPath = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "sources", "ico", "aether.ico"));
		if (File.Exists(fullPath))
		{
			return new Icon(fullPath);
		}
		return null;
	}

	/// <summary>
	/// Each call keeps its own scale, target and hover state in captured locals and its own timer,
	/// so controls animate independently. The region and the outline are both derived from
	/// baseBounds scaled by the current scale.
	/// </summary>
	private void ApplyRoundedHover(Control ctrl, int radius = 12, float hoverScale = 1.03f, Color? glowColor = null)
	{
		Rectangle baseBounds = new Rectangle(0, 0, ctrl.Width, ctrl.Height);
		float scale = 1f;
		float targetScale = 1f;
		bool hovered = false;
		// A light blue is used for the outline when no colour is given.
		Color accent = glowColor ?? Color.FromArgb(138, 180, 248);
        // Button hover and press colours are set to the current back colour, so only the outline
        // shows the hover.
        if (ctrl is Button button)
        {
            button.FlatStyle = FlatStyle.Flat;
            button.UseVisualStyleBackColor = false;
            button.FlatAppearance.BorderSize = 0;
            button.FlatAppearance.MouseOverBackColor = button.BackColor;
            button.FlatAppearance.MouseDownBackColor = button.BackColor;
        }

        // Runs the animation at a 15 ms interval while the scale moves toward its target. It is
        // disposed with the control because nothing else holds it.
        System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer
        {
            Interval = 15
        };
        ctrl.Disposed += delegate
        {
            timer.Dispose();
        };
        timer.Tick += delegate
        {
			// Each tick moves 35 % of the remaining gap. For a target of 1.04 from 1.0, the scale
			// goes to 1.014, then 1.0231, and so on. Once the gap is 0.005 or less it snaps to the
			// target and the timer stops.
			float gap = targetScale - scale;
			if (Math.Abs(gap) > 0.005f)
			{
				scale += gap * 0.35f;
				UpdateShape();
				ctrl.Invalidate();
			}
			else
			{
				scale = targetScale;
				UpdateShape();
				ctrl.Invalidate();
				timer.Stop();
			}
		};
		// Resizing rebuilds the base rectangle, so the clip shape follows the control's new size.
		ctrl.SizeChanged += delegate
		{
			baseBounds = new Rectangle(0, 0, ctrl.Width, ctrl.Height);
			UpdateShape();
		};
		// Applied once right away, so the corners are rounded before any hover happens.
		UpdateShape();
		ctrl.MouseEnter += delegate
		{
			hovered = true;
			targetScale = hoverScale;
			timer.Start();
			ctrl.Invalidate();
		};
		ctrl.MouseLeave += delegate
		{
			hovered = false;
			targetScale = 1f;
			timer.Start();
			ctrl.Invalidate();
		};
		ctrl.Paint += delegate(object? _, PaintEventArgs e)
		{
			if (hovered)
			{
				e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
				// The outline uses the same scaled geometry as the region, inset by one pixel and
				// three pixels smaller, so the 2 px pen stays inside the clip.
				int width = Math.Max(4, (int)Math.Round(baseBounds.Width * scale));
				int height = Math.Max(4, (int)Math.Round(baseBounds.Height * scale));
				int x = (baseBounds.Width - width) / 2;
				int y = (baseBounds.Height - height) / 2;
				using (GraphicsPath path = CreateRoundPath(new Rectangle(x + 1, y + 1, Math.Max(1, width - 3), Math.Max(1, height - 3)), Math.Max(4, (int)Math.Round(radius * scale))))
				{
					using Pen pen = new Pen(accent, 2f);
					e.Graphics.DrawPath(pen, path);
				}
			}
		};
        void UpdateShape()
        {
	        // A control with zero width or height is skipped, because there is no shape to clip to
	        // yet; SizeChanged tries again later.
	        if (baseBounds.Width <= 0 || baseBounds.Height <= 0)
	        {
		        return;
	        }
	        // Scaling grows the shape around the centre. For 120×30 at 1.04, the shape is 125×31
	        // at x = −2, y = 0, with radius round(10 × 1.04) = 10. The parts outside the control
	        // are cut off, so mainly the corners change.
	        int width = Math.Max(4, (int)Math.Round(baseBounds.Width * scale));
	        int height = Math.Max(4, (int)Math.Round(baseBounds.Height * scale));
	        int x = (baseBounds.Width - width) / 2;
	        int y = (baseBounds.Height - height) / 2;
	        using GraphicsPath path = CreateRoundPath(new Rectangle(x, y, width, height), Math.Max(4, (int)Math.Round(radius * scale)));
	        // The previous region is kept until the new one is assigned and is then disposed, so
	        // each update does not leave a Region behind.
	        Region region = ctrl.Region;
	        ctrl.Region = new Region(path);
	        if (region != null)
	        {
		        region.Dispose();
	        }
        }
	}
}
