/*
 * Static helpers build a light-themed WinForms settings UI: a shared color palette, an SVG icon
 * loader, and factories for an avatar, setting cards, a toggle switch, a primary button and
 * sidebar navigation buttons. LoadSvgIcon renders an SVG file with SkiaSharp into a square GDI+
 * Bitmap and can tint it. The factories that show icons call it once, when the control is created.
 * Each factory keeps its per-control state (toggle state, selection flag, loaded image) in local
 * variables captured by Paint and Click lambdas. CreateNavButton hands its selection setter back
 * through an out parameter.
 */
using System;
using System.IO;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Svg.Skia;
using SkiaSharp;

namespace Aether.Sources
{
    public static class Container
    {
        // --- Fluent ライト テーマ カラーパレット ---
        public static readonly Color BgWindow = Color.FromArgb(243, 243, 243);
        public static readonly Color BgCard = Color.White;
        public static readonly Color BgHover = Color.FromArgb(234, 234, 234);
        public static readonly Color BgSelected = Color.FromArgb(237, 237, 237);
        public static readonly Color BgSearch = Color.FromArgb(251, 251, 251);
        public static readonly Color BorderCard = Color.FromArgb(229, 229, 229);
        public static readonly Color AccentBlue = Color.FromArgb(0, 103, 192);
        public static readonly Color TextPrimary = Color.FromArgb(27, 27, 27);
        public static readonly Color TextSecondary = Color.FromArgb(96, 96, 96);


        // アイコンフォルダのフルパス（EXEと同階層の sources/_index）
        private static readonly string IconDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sources", "_index");

        // --- SVGアイコン読込・着色 ---
        public static Image? LoadSvgIcon(string fileName, int size = 18, Color? tintColor = null)
        {
            try
            {
                // If the file is missing, a second path three levels up is tried; for a base of
                // X/bin/Debug/net8.0/ that is X/sources/_index/fileName.
                string svgPath = Path.Combine(IconDir, fileName);
                if (!File.Exists(svgPath))
                {
                    string fallbackPath = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "sources", "_index", fileName));
                    if (File.Exists(fallbackPath))
                        svgPath = fallbackPath;
                    else
                        return null;
                }

                using var svg = new SKSvg();
                // The method returns null for a missing file, an SVG that fails to load, an empty
                // picture or any exception in the catch-all, so every caller must handle null.
                if (svg.Load(svgPath) == null) return null;

                var picture = svg.Picture;
                if (picture == null) return null;
                var cull = picture.CullRect;
                // Rejecting a zero or negative size also keeps the scale division below from
                // producing infinity.
                if (cull.Width <= 0 || cull.Height <= 0) return null;

                using var surface = SKSurface.Create(new SKImageInfo(size, size, SKColorType.Rgba8888, SKAlphaType.Premul));
                var canvas = surface.Canvas;
                canvas.Clear(SKColors.Transparent);

                // Each axis is scaled on its own, so a non-square picture is stretched to fill the
                // square: a 24×12 picture at size 18 gives sx 0.75 and sy 1.5.
                float sx = (float)size / cull.Width;
                float sy = (float)size / cull.Height;
                canvas.Scale(sx, sy);

                // 原寸のまま太さを弄らずに素直に描画
                canvas.DrawPicture(picture);

                // 指定カラー着色
                if (tintColor.HasValue)
                {
                    // SrcIn keeps each drawn pixel's alpha and replaces its color, so the icon's
                    // shape and anti-aliased edges stay while every pixel takes the tint color.
                    using var paint = new SKPaint
                    {
                        Color = new SKColor(tintColor.Value.R, tintColor.Value.G, tintColor.Value.B, tintColor.Value.A),
                        BlendMode = SKBlendMode.SrcIn
                    };
                    // The canvas is still scaled, so the rectangle is given in picture coordinates
                    // and the scale maps its size onto the surface.
                    canvas.DrawRect(cull, paint);
                }

                // The PNG round-trip converts the Skia image into a stream that GDI+ can read.
                using var image = surface.Snapshot();
                using var data = image.Encode(SKEncodedImageFormat.Png, 100);
                using var ms = new MemoryStream(data.ToArray());
                
                // A Bitmap built from a stream needs that stream to stay open, so it is copied
                // into a new Bitmap before the stream is disposed.
                using var tmpBmp = new Bitmap(ms);
                return new Bitmap(tmpBmp);
            }
            catch { return null; }
        }

        // --- 専用ファクトリメソッド ---

        // アカウント アバター（Panel真円描画）
        public static Panel CreateRoundAvatar(int diameter)
        {
            var panel = new Panel { Size = new Size(diameter, diameter), BackColor = Color.Transparent };
            // The icon is 58% of the diameter, truncated: a 40 px avatar gets a 23 px icon.
            Image? svgImg = LoadSvgIcon("account.svg", (int)(diameter * 0.58), Color.FromArgb(110, 110, 110));

            panel.Paint += (s, e) =>
            {
                e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
                e.Graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;

                using var avatarBrush = new SolidBrush(Color.FromArgb(212, 212, 212));
                // Using diameter - 1 keeps the circle's right and bottom edges inside the panel.
                e.Graphics.FillEllipse(avatarBrush, 0, 0, diameter - 1, diameter - 1);

                if (svgImg != null)
                {
                    // This centers the icon: (40 - 23) / 2 gives an offset of 8 by integer
                    // division.
                    int offset = (diameter - svgImg.Width) / 2;
                    e.Graphics.DrawImage(svgImg, offset, offset, svgImg.Width, svgImg.Height);
                }
            };
            return panel;
        }

        // 境界線付き設定カード（アイコン・タイトル・サブタイトル・右端コントロール）
        public static Panel CreateSettingCard(string title, string subtitle, Control? rightControl, int width = 800, int height = 68, string? svgFileName = null)
        {
            var card = new Panel
            {
                Width = width,
                Height = height,
                BackColor = BgCard,
                Margin = new Padding(0, 0, 0, 3),
                Padding = new Padding(16, 10, 16, 10)
            };

            card.Paint += (s, e) =>
            {
                e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
                using var borderPen = new Pen(BorderCard, 1f);
                // The rectangle is one pixel smaller than the card so that its right and bottom
                // border lines are visible.
                e.Graphics.DrawRectangle(borderPen, new Rectangle(0, 0, card.Width - 1, card.Height - 1));
            };

            int textX = 16;

            // 左端アイコン（sources/_index 配下の SVG）
            if (!string.IsNullOrEmpty(svgFileName))
            {
                var image = LoadSvgIcon(svgFileName, 20, TextPrimary);
                var pictureBox = new PictureBox
                {
                    Size = new Size(20, 20),
                    SizeMode = PictureBoxSizeMode.Zoom,
                    Image = image,
                    Location = new Point(16, Math.Max(6, (height - 20) / 2))
                };
                card.Controls.Add(pictureBox);
                // The icon sits at x 16 and is 20 wide, so text at 48 leaves a 12 px gap.
                textX = 48; // アイコン後の文字配置スライド
            }

            bool hasSubtitle = !string.IsNullOrEmpty(subtitle);

            var lblTitle = new Label
            {
                Text = title,
                Font = new Font("Yu Gothic UI", 9.5f, FontStyle.Regular),
                ForeColor = TextPrimary,
                AutoSize = true,
                Location = new Point(textX, hasSubtitle ? 12 : Math.Max(6, (height - 20) / 2))
            };
            card.Controls.Add(lblTitle);

            if (hasSubtitle)
            {
                var lblSubtitle = new Label
                {
                    Text = subtitle,
                    Font = new Font("Yu Gothic UI", 8f, FontStyle.Regular),
                    ForeColor = TextSecondary,
                    AutoSize = true,
                    Location = new Point(textX, 34)
                };
                card.Controls.Add(lblSubtitle);
            }

            // 右端の操作コントロール（引数で指定した rightControl を自動配置）
            if (rightControl != null)
            {
                // The control is right-aligned 18 px from the edge but never placed left of the
                // text start. A 78×26 control on an 800×68 card lands at (704, 21).
                rightControl.Location = new Point(Math.Max(textX, card.Width - rightControl.Width - 18), Math.Max(6, (card.Height - rightControl.Height) / 2));
                card.Controls.Add(rightControl);
            }

            return card;
        }

        // オン/オフ表示付きトグルスイッチ (Label + Pill Panel)
        public static Panel CreatePillToggle(bool initialState = true, Action<bool>? onChanged = null)
        {
            // The Paint handler and the toggle lambda share this captured flag. Callers cannot set
            // it after creation; it changes only through clicks.
            bool state = initialState;
            var container = new Panel { Width = 78, Height = 26, Cursor = Cursors.Hand };

            var lblState = new Label
            {
                Text = state ? "オン" : "オフ",
                Font = new Font("Yu Gothic UI", 8.5f),
                ForeColor = TextSecondary,
                AutoSize = true,
                Location = new Point(0, 5)
            };

            // The pill starts at x 34 in the 78-wide container, leaving room for the label to its
            // left.
            var pill = new Panel { Width = 42, Height = 20, Location = new Point(34, 3), Cursor = Cursors.Hand };

            pill.Paint += (s, e) =>
            {
                e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
                var bgColor = state ? AccentBlue : Color.FromArgb(134, 134, 134);
                using var bgBrush = new SolidBrush(bgColor);
                e.Graphics.FillRectangle(bgBrush, 0, 0, pill.Width, pill.Height);

                // The knob is 14 px: on places it at x 42 - 14 - 3 = 25, off at x 3.
                int dotSize = pill.Height - 6;
                int dotX = state ? pill.Width - dotSize - 3 : 3;
                using var dotBrush = new SolidBrush(state ? Color.White : Color.FromArgb(245, 245, 245));
                e.Graphics.FillEllipse(dotBrush, dotX, 3, dotSize, dotSize);
            };

            // The order matters: the state flips, the label and pill are updated, and only then
            // does the callback receive the new value.
            Action toggle = () =>
            {
                state = !state;
                lblState.Text = state ? "オン" : "オフ";
                pill.Invalidate();
                onChanged?.Invoke(state);
            };

            // Clicks on child controls do not raise the container's Click, so each of the three
            // controls is wired to toggle separately.
            container.Click += (_, _) => toggle();
            lblState.Click += (_, _) => toggle();
            pill.Click += (_, _) => toggle();

            container.Controls.Add(lblState);
            container.Controls.Add(pill);

            return container;
        }

        // 基本ボタン
        public static Button CreatePrimaryButton(string text, EventHandler onClick, int width = 185)
        {
            var btn = new Button
            {
                Text = text,
                Width = width,
                Height = 32,
                FlatStyle = FlatStyle.Flat,
                BackColor = AccentBlue,
                ForeColor = Color.White,
                Font = new Font("Yu Gothic UI", 8.5f, FontStyle.Regular),
                Cursor = Cursors.Hand
            };
            // With no border, the flat button shows only its accent background.
            btn.FlatAppearance.BorderSize = 0;
            btn.Click += onClick;
            return btn;
        }

        // アイコン＋選択インジケータ付きサイドバーボタン
        public static Button CreateNavButton(string svgFileName, string labelText, EventHandler onClick, out Action<bool> setSelected)
        {
            bool selected = false;
            var image = LoadSvgIcon(svgFileName, 16, AccentBlue);
            
            // Both the image and the text are aligned MiddleLeft, so the leading spaces keep the
            // text from overlapping the icon. When there is no icon, a bullet stands in its place.
            var btn = new Button
            {
                Text = image != null ? "       " + labelText : "    •   " + labelText,
                Image = image,
                ImageAlign = ContentAlignment.MiddleLeft,
                Padding = new Padding(12, 0, 0, 0),
                Width = 248, Height = 36,
                FlatStyle = FlatStyle.Flat,
                BackColor = Color.Transparent,
                ForeColor = TextPrimary,
                TextAlign = ContentAlignment.MiddleLeft,
                Font = new Font("Yu Gothic UI", 9f, FontStyle.Regular),
                Margin = new Padding(6, 1, 6, 1),
                Cursor = Cursors.Hand
            };
            btn.FlatAppearance.BorderSize = 0;
            btn.FlatAppearance.MouseOverBackColor = BgHover;

            btn.Paint += (s, e) =>
            {
                if (!selected) return;
                e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
                using var indicatorBrush = new SolidBrush(AccentBlue);
                // The indicator bar is 3 px wide at x 2 and runs from y 9 to 9 px above the
                // bottom, which is 18 px tall for a 36 px button.
                e.Graphics.FillRectangle(indicatorBrush, 2, 9, 3, btn.Height - 18);
            };

            btn.Click += onClick;
            // The button starts unselected, and clicking it does not change selection. The caller
            // must use this setter to change the background and show or hide the indicator, and
            // the Invalidate call makes Paint redraw it.
            setSelected = (bool isSel) =>
            {
                selected = isSel;
                btn.BackColor = isSel ? BgSelected : Color.Transparent;
                btn.Invalidate();
            };

            return btn;
        }
    }
}
