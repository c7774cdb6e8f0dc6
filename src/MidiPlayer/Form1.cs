/*
 * Loads a .mid or .midi file into a Sanford Sequence and builds one row of controls for each track
 * that has a sounding note: a volume bar, a name label, an instrument combo and a keyboard. It
 * plays the sequence on output device 0 through a Sequencer. Each played channel message passes
 * through メッセージ再生, which forwards it to the device and to the matching keyboard, and drops the
 * file's own volume or program messages once the user has overridden them. Per-file volume and
 * instrument settings, the window placement and the last used path are read from an ini file in
 * the constructor and written on close. A named-pipe server lets another process hand a file path
 * to this window.
 */
using Sanford.Multimedia.Midi;
using Sanford.Multimedia.Midi.UI;
using System.ComponentModel;
using System.IO.Pipes;
using System.Text;
using System.Text.RegularExpressions;

namespace midiplayer
{
    public class Form1 : Form
    {
        #region メインフォーム

        /// <summary>
        /// Path of the loaded file, set only after the Sequence constructor has succeeded; while it
        /// is null, 保存音量楽器情報listへの追加 saves nothing.
        /// </summary>
        private string? フルパス = null;

        /// <summary>
        /// Stays null until the first successful load; 再生button_Click and 全トラック音量楽器変更 check it
        /// before use.
        /// </summary>
        private Sequence? シーケンス = null;
        /// <summary>
        /// One keyboard per valid track, in valid-track order, so it is indexed by 有効トラックidx and by
        /// the values of チャンネル有効トラック辞書, not by sequence track index.
        /// </summary>
        private List<PianoControl> ピアノlist = [];

        /// <summary>
        /// Opens device 0 during field initialization when at least one output device exists;
        /// otherwise the field is null and the constructor shows an error and closes the window.
        /// </summary>
        private OutputDevice? デバイス = OutputDeviceBase.DeviceCount == 0 ? null : new(0);
        /// <summary>
        /// Created once for the window's lifetime; each load assigns a new Sequence to it, and its
        /// events are wired in the constructor.
        /// </summary>
        private readonly Sequencer シーケンサ = new();
        /// <summary>
        /// True while a file is being loaded. The volume bar, instrument combo and average bar
        /// handlers check it, so values set by code during loading are not recorded as user changes
        /// and not sent to the device.
        /// </summary>
        private bool 再生準備中 = false;
        /// <summary>
        /// True while the user holds the seek bar thumb, so シークtimer_Tick does not move the thumb
        /// back to the playback position mid-drag.
        /// </summary>
        private bool シーク中 = false;

        /// <summary>
        /// Set first thing in FormClosing so that sequencer callbacks arriving while the window
        /// closes are ignored by メッセージ再生.
        /// </summary>
        private bool 終了中 = false;
        /// <summary>
        /// When true, メッセージ再生 drops the file's controller-7 (channel volume) messages so the user's
        /// volumes stay in effect, and 全トラック音量楽器変更 sends the stored volumes. It also drives the
        /// enabled state of the volume reset button.
        /// </summary>
        private bool 音量変更あり = false;
        /// <summary>
        /// Same role as 音量変更あり but for ProgramChange messages and the instrument reset button.
        /// </summary>
        private bool 楽器変更あり = false;
        /// <summary>
        /// True while 平均音量bar_ValueChanged rewrites the track bars; while it is set, the track bar
        /// Scroll handler does not recompute the average bar.
        /// </summary>
        private bool 平均音量変更中 = false;
        /// <summary>
        /// True while a track bar Scroll handler or the volume reset runs. 平均音量bar_ValueChanged
        /// returns at once while it is set, so assigning the average bar from code does not shift
        /// every track a second time.
        /// </summary>
        private bool トラック音量変更中 = false;

        /// <summary>平均音量barの前回変更時の値</summary>
        private int 直前の平均音量 = 100;

        /// <summary>日本語英語用正規表現</summary>
        private readonly Regex 日本語英語正規表現 = new(@"^[\p{L}\p{M}\p{N}\p{P}\p{Zs}]+$");

        /// <summary>
        /// 一般的なMIDIノート名（GM楽器音色名）
        /// </summary>
        private readonly string?[] GM標準楽器名list = [
            "アコースティック ピアノ",
            "ブライトピアノ",
            "エレクトリック グランドピアノ",
            "ホンキートンク ピアノ",
            "エレクトリック ピアノ",
            "エレクトリック ピアノ2",
            "ハープシコード（チェンバロ）",
            "クラビコード",
            "チェレスタ",
            "グロッケンシュピール",
            "オルゴール",
            "ビブラフォン",
            "マリンバ",
            "シロフォン（木琴）",
            "チューブラーベル",
            "ダルシマー",
            "ドローバーオルガン",
            "パーカッシブオルガン",
            "ロックオルガン",
            "チャーチ オルガン",
            "リード オルガン",
            "アコーディオン",
            "ハーモニカ",
            "タンゴアコーディオン（バンドネオン）",
            "クラシックギター（ナイロン弦）",
            "アコースティックギター（スチール弦）",
            "ジャズギター",
            "クリーン ギター",
            "ミュート ギター",
            "オーバードライブ ギター",
            "ディストーション ギター",
            "ギター ハーモニクス",
            "アコースティック ベース",
            "フィンガー ベース",
            "ピック ベース",
            "フレットレス ベース",
            "スラップベース",
            "スラップベース 2",
            "シンセベース 1",
            "シンセベース 2",
            "バイオリン",
            "ビオラ",
            "チェロ",
            "コントラバス",
            "トレモロ",
            "ピッチカート",
            "オーケストラ ハープ",
            "ティンパニ",
            "ストリング アンサンブル 1",
            "ストリング アンサンブル 2",
            "シンセストリングス 1",
            "シンセストリングス 2",
            "「あー」という人の声",
            "「おー」という人の声",
            "シンセ ボイス",
            "オーケストラ ヒット",
            "トランペット",
            "トロンボーン",
            "チューバ",
            "ミュート トランペット",
            "フレンチ ホルン",
            "ブラス セクション",
            "シンセブラス 1",
            "シンセブラス 2",
            "ソプラノ サックス",
            "アルト サックス",
            "テナー サックス",
            "バリトン サックス",
            "オーボエ",
            "イングリッシュ ホルン",
            "バスーン／ファゴット",
            "クラリネット",
            "ピッコロ",
            "フルート",
            "リコーダー",
            "パンフルート",
            "ボトル",
            "尺八",
            "口笛",
            "オカリナ",
            "矩形波",
            "ノコギリ波",
            "カリオペ",
            "チフ",
            "チャラング",
            "声",
            "フィフスズ",
            "バス + リード",
            "ファンタジア",
            "ウォーム",
            "ポリシンセ",
            "クワイア",
            "ボウ",
            "メタリック",
            "ハロー",
            "スウィープ",
            "雨",
            "サウンドトラック",
            "クリスタル",
            "アトモスフィア",
            "ブライトネス",
            "ゴブリン",
            "エコー",
            "サイファイ",
            "シタール",
            "バンジョー",
            "三味線",
            "琴／箏",
            "カリンバ",
            "バグパイプ",
            "フィドル",
            "シャハナイ",
            "ティンクルベル",
            "アゴゴ ベル",
            "スチールパン",
            "ウッド ブロック",
            "太鼓",
            "メロディックタム",
            "シンセドラム",
            "リバースシンバル",
            "ギターフレットノイズ",
            "ブレスノイズ",
            "海岸",
            "鳥のさえずり",
            "電話のベル",
            "ヘリコプター",
            "拍手",
            "ガンショット（銃声）"
        ];

        /// <summary>
        /// 音量楽器情報クラス
        /// </summary>
        private class 音量楽器情報
        {
            /// <summary>有効トラック（true:有効, false:無効）</summary>
            internal bool 有効トラック;

            /// <summary>
            /// 有効トラックインデックス
            /// -1:初期状態
            /// </summary>
            internal int 有効トラックidx = -1;

            /// <summary>
            /// チャンネル
            /// -1:初期状態
            /// </summary>
            internal int チャンネル = -1;

            /// <summary>音量（0～127）</summary>
            internal int 音量;

            /// <summary>楽器番号</summary>
            internal int 楽器;
        }

        /// <summary>
        /// 音量楽器情報の配列
        /// </summary>
        private 音量楽器情報[] 音量楽器情報list = [];

        /// <summary>
        /// 初期状態の音量楽器情報の配列
        /// </summary>
        private 音量楽器情報[] 初期音量楽器情報list = [];

        /// <summary>
        /// チャンネル有効トラック辞書
        /// </summary>
        private Dictionary<int, int> チャンネル有効トラック辞書 = [];

        /// <summary>
        /// チャンネルトラック辞書
        /// </summary>
        private Dictionary<int, int> チャンネルトラック辞書 = [];

        /// <summary>トラック音量barクラス</summary>
        private class トラック音量bar値
        {
            /// <summary>
            /// Sequence track index, taken from the bar's Tag; it is also the index into
            /// 音量楽器情報list.
            /// </summary>
            internal int トラックidx;
            /// <summary>
            /// Bar value in the 0–127 range of a MIDI controller value.
            /// </summary>
            internal int 音量;
        }

        /// <summary>
        /// iniファイルへ保存するための音量楽器情報
        /// </summary>
        private class 保存音量楽器情報
        {
            /// <summary>
            /// Key used to match saved state to a file. It is compared with string ==, which is
            /// ordinal, so the same file reached by a differently cased path is stored as a
            /// separate entry.
            /// </summary>
            internal string フルパス = string.Empty;
            /// <summary>
            /// Holds one entry per sequence track, including tracks without controls; 再生準備 restores
            /// it only when its length equals the loaded file's track count.
            /// </summary>
            internal 音量楽器情報[] 音量楽器情報list = [];
        }

        /// <summary>
        /// 保存音量楽器情報のリスト
        /// </summary>
        private List<保存音量楽器情報> 保存音量楽器情報list = [];

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="引数list">コマンドライン引数list</param>
        public Form1(string[] 引数list)
        {
            // Creates the designer controls; everything below, including the ini read and 再生準備,
            // touches them, so it must run first.
            InitializeComponent();

            // Any exception during startup is swallowed, and the window opens with whatever state
            // was reached.
            try
            {
                // With no output device, デバイス was left null by its initializer, so the window
                // reports the problem and closes instead of loading anything.
                if (OutputDeviceBase.DeviceCount == 0)
                {
                    MessageBox.Show("MIDI出力デバイスが無効です。", "アプリ名", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    Close();
                    return;
                }

                // The application name is shown until a file is loaded; 再生準備 then replaces the
                // title with the file name.
                Text = Program.アプリ名;
                if (Program.アプリアイコン != null)
                {
                    Icon = Program.アプリアイコン;
                }

                // ChannelMessagePlayed routes every message the sequencer plays through メッセージ再生.
                // Stopped hands the messages produced on stop to 停止, which sends them on to the
                // device and the keyboards.
                シーケンサ.ChannelMessagePlayed += メッセージ再生;
                シーケンサ.Stopped += 停止;

                //---------------------
                //iniファイルの読み込み
                //---------------------
                Iniファイルの読み込み();

                //-------------
                //引数の処理
                //-------------
                if (引数list != null && 0 < 引数list.Length)
                {
                    // Only the first argument is considered. The extension test ignores case, so
                    // "SONG.MID" is accepted; any other extension is ignored without a message.
                    string フルパス = 引数list[0];
                    if (Path.GetExtension(フルパス).Equals(".mid", StringComparison.CurrentCultureIgnoreCase)
                        || Path.GetExtension(フルパス).Equals(".midi", StringComparison.CurrentCultureIgnoreCase))
                    {
                        // Runs after Iniファイルの読み込み, so the saved per-file state and the encoding
                        // key are already loaded when 再生準備 looks for a matching entry.
                        再生準備(フルパス);
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Form1_Load
        /// </summary>
        private void Form1_Load(object sender, EventArgs e)
        {
            // Runs after the constructor, once the ini values are known. It places the window,
            // applies the saved size and topmost state, then starts the pipe server.
            try
            {
                //フォーム位置の初期設定
                if (メインformX == -1000 && メインformY == -1000)
                {
                    // -1000 for both coordinates is the default written by Iniファイルに書き込む変数の初期化,
                    // meaning no saved position; the window is then centered. For example, a
                    // 1920×1040 work area and a 1125×578 form give (397, 231).
                    Location = new Point((Screen.GetWorkingArea(this).Width - Width) / 2, (Screen.GetWorkingArea(this).Height - Height) / 2);
                }
                //保存場所の調整
                else
                {
                    // A saved position is pulled back on screen. Margins of 100 px horizontally
                    // and 20 px vertically decide when too little of the window would remain
                    // visible.
                    Size スクリーンsize = new(Screen.GetWorkingArea(this).Width, Screen.GetWorkingArea(this).Height);
                    //タイトルバーが隠れないように少しだけずらす
                    int titlebarRawayW = 100;
                    // A saved X is treated as off-screen when fewer than 100 px of the work-area
                    // width remain to its right, and a saved Y when fewer than 20 px of height
                    // remain below it.
                    int titlebarRawayH = 20;
                    int x = メインformX;
                    int y = メインformY;
                    int w = メインformW;
                    int h = メインformH;
                    //（左端超え）
                    if (x < 0)
                    {
                        x = 0;
                    }
                    //（右端超え）
                    if (x > スクリーンsize.Width - titlebarRawayW)
                    {
                        // Right-aligns the window instead. For example, a 1920 px wide work area
                        // and a saved X of 1850 (more than 1820) with width 1125 give X = 795. A
                        // window wider than the screen is pinned at 0.
                        x = スクリーンsize.Width - w;
                        if (x < 0) { x = 0; }
                    }
                    //（上端超え）
                    if (y < 0)
                    {
                        y = 0;
                    }
                    //（下端超え）
                    if (y > スクリーンsize.Height - titlebarRawayH)
                    {
                        // Same rule vertically: the window is bottom-aligned, and pinned at 0 when
                        // it is taller than the work area.
                        y = スクリーンsize.Height - h;
                        if (y < 0) { y = 0; }
                    }
                    Location = new Point(x, y);
                }
                //大きさの設定
                Size = new(メインformW, メインformH);
                //最前面表示チェックボックス
                TopMost = 最前面表示;
                // Setting Checked raises CheckedChanged, which assigns TopMost the same value
                // again; the checkbox and TopMost stay in step from here on.
                this.最前面表示checkBox.Checked = 最前面表示;

                // フォーム参照格納
                form1 = this;
                // The static form1 reference must be set before the server starts, because the
                // pipe thread uses it to marshal 再生準備 onto this window.
                パイプサーバー起動("midiplayerPipe");
            }
            catch { }
        }

        /// <summary>
        /// フォーム終了処理
        /// </summary>
        private void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {
            // The close sequence is: block message forwarding, save the current file's settings
            // into the list, capture window geometry, write the ini file, then dispose the
            // generated controls.
            終了中 = true;

            //終了する度に現在のトラック音量楽器状態を
            //保存音量楽器情報listに保存（登録/更新）する。
            保存音量楽器情報listへの追加();

            //フォーム位置(普通に表示されているとき)の保存
            if (this.WindowState == FormWindowState.Normal)
            {
                //↓デスクトップの左上以外から始まると -8が入ってしまう
                メインformX = this.Location.X;
                メインformY = this.Location.Y;
            }
            else
            {
                //↓デスクトップの左上以外から始まると -8が入ってしまう
                メインformX = this.RestoreBounds.X;
                // When the window is maximized or minimized, RestoreBounds gives its normal-state
                // position, so the next start reopens it in its normal placement.
                メインformY = this.RestoreBounds.Y;
            }
            // Width and Height are taken from the current size, whatever the window state.
            メインformW = this.Width;
            メインformH = this.Height;
            //最前面表示チェックボックス
            最前面表示 = this.TopMost;
            //iniファイルの書き込み
            Iniファイルの書き込み();

            //------------------
            //コントロールの破棄
            //------------------
            コントロールの破棄();
        }

        /// <summary>
        /// Keeps the scrolling panel filling the client area less fixed margins. For example, a
        /// 1109×539 client area gives a 1087×459 panel.
        /// </summary>
        private void Form1_SizeChanged(object sender, EventArgs e)
        {
            //フォームをリサイズしたとき、パネルのサイズ、位置を調整する
            パネル.Size = new Size(ClientSize.Width - 22, ClientSize.Height - 80);
        }

        /// <summary>
        /// Setting a Copy effect for file drops is what lets the DragDrop event fire; other data
        /// leaves the effect at None and the drop is refused.
        /// </summary>
        private void Form1_DragEnter(object sender, DragEventArgs e)
        {
            if (e.Data != null && e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                e.Effect = DragDropEffects.Copy;
            }
        }

        private void Form1_DragDrop(object sender, DragEventArgs e)
        {
            if (e.Data != null && e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                // Only the first dropped file is used; any further files in the same drop are
                // ignored.
                if (e.Data.GetData(DataFormats.FileDrop) is string[] files && files != null && 0 < files.Length)
                {
                    string ファイル = files[0];
                    if (Path.GetExtension(ファイル).Equals(".mid", StringComparison.CurrentCultureIgnoreCase)
                        || Path.GetExtension(ファイル).Equals(".midi", StringComparison.CurrentCultureIgnoreCase))
                    {
                        再生準備(ファイル);
                    }
                    else
                    {
                        MessageBox.Show("MIDIファイル(.midまたは.midi)をドロップしてください。");
                    }
                }
            }
        }

        /// <summary>
        /// 最前面表示checkBox_CheckedChanged
        /// </summary>
        private void 最前面表示checkBox_CheckedChanged(object sender, EventArgs e)
        {
            // TopMost is what FormClosing saves, so the checkbox state persists through it.
            this.TopMost = this.最前面表示checkBox.Checked;
        }

        /// <summary>
        /// 開くbutton_Click
        /// </summary>
        private void 開くbutton_Click(object sender, EventArgs e)
        {
            // Opens the file dialog in the folder of the last chosen file; a confirmed choice is
            // remembered in ファイルのパス, which is written to the ini file, and loaded.
            OpenFileDialog openFileDialog = new()
            {
                Filter = "MIDIファイル (*.mid;*.midi)|*.mid;*.midi|すべてのファイル (*.*)|*.*",
                Title = "MIDIファイルを開く"
            };
            // When the folder of the remembered path does not exist (a null path included), the
            // remembered path is reset to "C:" before the start folder is derived from it.
            if (!Directory.Exists(Path.GetDirectoryName(ファイルのパス)))
            {
                ファイルのパス = "C:";
            }
            openFileDialog.InitialDirectory = Path.GetDirectoryName(ファイルのパス);

            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                // The chosen path is stored before loading, so it is remembered even if the file
                // later fails to load.
                ファイルのパス = openFileDialog.FileName;
                再生準備(openFileDialog.FileName);
            }
        }

        /// <summary>
        /// 再生準備
        /// </summary>
        private void 再生準備(string 準備対象フルパス)
        {
            // Set before the thread check; when the call is marshalled, the UI-thread call sets it
            // again and clears it in its own finally.
            再生準備中 = true;

            try
            {
                // The pipe server thread reaches this method through Invoke. This check also
                // re-dispatches any other caller from a worker thread onto the UI thread.
                if (InvokeRequired)
                {
                    Invoke(new Action<string>(再生準備), 準備対象フルパス);
                    return;
                }

                // フォームを無効化してチラつきを防ぐ
                SuspendLayout();
                // Layout is suspended and the wait cursor shown while rows are rebuilt; the
                // finally block always restores both.
                Cursor = Cursors.WaitCursor;

                //保存音量楽器情報listへの追加
                保存音量楽器情報listへの追加();

                //もし再生中なら停止する
                if (再生button.Text == "停止")
                {
                    // The settings of the file being replaced have just been saved above. If
                    // playback is running, the play button handler is called with null arguments,
                    // which stops the sequencer and the timer and resets the button text.
                    再生button_Click(null, null);
                }

                //---------------------
                //ここから実際の再生準備
                //---------------------
                //Sequenceオブジェクトのインスタンス化
                //（ここで例外が発生するのでtry～catchする）
                シーケンス = new Sequence(準備対象フルパス);
                //フルパス更新
                フルパス = 準備対象フルパス;
                //フォームタイトルにファイル名を表示する
                Text = Path.GetFileNameWithoutExtension(フルパス);
                //シークbarの最大値の設定
                シークbar.Maximum = シーケンス.GetLength();

                //★パネルの子コントロールを破棄する
                コントロールの破棄();
                // The Sequence constructor above throws first on an unreadable file, so a failed
                // load leaves the previous file's rows and fields in place. From here on the old
                // rows are gone and the keyboard list starts empty.
                ピアノlist = [];

                //チャンネル有効トラック辞書の初期化
                //チャンネルトラック辞書の初期化
                チャンネル有効トラック辞書 = [];
                // Both dictionaries map a MIDI channel to the first track whose first sounding
                // note uses that channel. The first stores the valid-track counter, which indexes
                // the keyboards; the second stores the sequence track index, which indexes
                // 音量楽器情報list.
                チャンネルトラック辞書 = [];

                //音量楽器情報listの初期化
                音量変更あり = false;
                // Both flags start cleared for the new file; they are set again below only if the
                // saved state for this path differs from the file's own values.
                楽器変更あり = false;

                //有効トラックindex用カウンタ
                int トラックカウンタ = 0;

                //音量楽器情報listの初期化
                音量楽器情報list = new 音量楽器情報[シーケンス.Count];
                // One entry per sequence track, so list index equals track index. Tracks without a
                // sounding note keep the defaults: 有効トラック false and チャンネル -1.
                for (int i = 0; i < シーケンス.Count; i++)
                {
                    音量楽器情報list[i] = new 音量楽器情報();
                }

                //全トラック音量barの構成用変数
                int 平均音量 = 100;

                //パネル構成用リスト
                List<Control> control = [];

                //トラック数分ループする
                for (int コントロールidx = 0; コントロールidx < シーケンス.Count; コントロールidx++)
                {
                    // コントロールidx is the sequence track index; every control in the row stores it in
                    // Tag.
                    Track track = シーケンス[コントロールidx];

                    int channel = -1;
                    // A track without a controller-7 message inherits 平均音量, which by then holds an
                    // earlier valid track's first volume value or else 100. For example, if track
                    // 1 sets volume 90, a later track with no volume message also starts at 90.
                    int volume = 平均音量;

                    // When the track has no ProgramChange, instrument stays 0 and the combo shows
                    // the first GM entry.
                    int instrument = 0;
                    bool ノートあり = false;

                    // 有効トラックか調べる
                    //トラックに設定されているチャンネル番号を調べて取得
                    foreach (var midiEvent in track.Iterator())
                    {
                        // A NoteOn with velocity 0 acts as a note-off in MIDI, so only Data2 > 0
                        // marks the track as valid. Only the first such message is examined, and
                        // for each channel only the first track to claim it is registered.
                        if (midiEvent.MidiMessage is ChannelMessage message
                            && message.Command == ChannelCommand.NoteOn
                            && message.Data2 > 0)//ベロシティ0でないノート
                        {
                            // 見つけたチャンネル番号をチャンネル有効トラック辞書に登録する
                            channel = message.MidiChannel;
                            // チャンネル有効トラック辞書に登録する
                            if (!チャンネル有効トラック辞書.ContainsKey(channel)) チャンネル有効トラック辞書.Add(channel, トラックカウンタ);
                            // チャンネルトラック辞書に登録する
                            if (!チャンネルトラック辞書.ContainsKey(channel)) チャンネルトラック辞書.Add(channel, コントロールidx);
                            //ベロシティ0でないノートがある場合、有効トラック
                            ノートあり = true;
                            // The search stops at the first sounding note, so a track that plays
                            // on several channels is keyed only by the channel of that first note.
                            break;
                        }
                    }

                    // Tracks without a sounding note get no controls and no keyboard, and the
                    // counter does not advance. 有効トラックidx therefore runs 0, 1, 2, … without gaps.
                    if (ノートあり)
                    {
                        //トラックごとの音量を取得する
                        foreach (var midiEvent in track.Iterator())
                        {
                            // Controller 7 is channel volume; only the first such message in the
                            // track is used, and later volume changes in the file are not
                            // reflected on the bar.
                            if (midiEvent.MidiMessage is ChannelMessage message
                                && message.Command == ChannelCommand.Controller
                                && message.Data1 == 7)
                            {
                                volume = message.Data2;
                                // 平均音量 is replaced only while it still equals 100. It therefore
                                // ends up as the first volume value that differs from 100; for
                                // example, track A at 100 followed by track B at 80 leaves it at
                                // 80.
                                if (平均音量 == 100)
                                {
                                    平均音量 = volume;
                                }
                                //他との比較はしない（最初に見つけた値を採用する）
                                break;
                            }
                        }

                        //トラック音量barの生成
                        TrackBar volumeBar = new()
                        {
                            //最大値/最小値/初期値
                            Minimum = 0,
                            Maximum = 127,
                            Value = volume,
                            //外観
                            TickStyle = TickStyle.BottomRight,
                            Size = 平均音量bar.Size,
                            Location = new Point(平均音量bar.Left, 平均音量bar.Top + 45 + トラックカウンタ * 45),
                            //どのトラック番号か
                            Tag = コントロールidx
                        };
                        //変更後の値のハンドラを追加
                        volumeBar.Scroll += new EventHandler((sender, e) =>
                        {
                            // Scroll is raised by user input on the bar, not by code assigning
                            // Value. This handler stores the new volume, refreshes the average bar
                            // and sends controller 7 to the device at once, so the change is
                            // audible during playback.
                            try
                            {
                                // Keeps 平均音量bar_ValueChanged from redistributing this change
                                // across all tracks when the average bar is updated below.
                                トラック音量変更中 = true;
                                TrackBar trackbar = (TrackBar)sender;
                                //変更後の値
                                int Value = trackbar.Value;
                                //対応するトラックの音量ラベルに新しい値を表示する
                                if (trackbar.Tag != null && !再生準備中)
                                {
                                    //フラグをONにしてボタンをEnabledにする。
                                    音量変更あり = true;
                                    // Once set, the flag makes メッセージ再生 discard the file's own
                                    // volume messages, so this value is not overwritten by the
                                    // next volume message in the sequence.
                                    音量初期化button.Enabled = true;
                                    //トラック音量情報の更新
                                    音量楽器情報list[(int)trackbar.Tag].音量 = Value;
                                    // Skipped while the average bar itself is rewriting the track
                                    // bars, so the average is not recomputed from a half-updated
                                    // set.
                                    if (!平均音量変更中)
                                    {
                                        // For example, valid tracks at 100 and 80 give an average
                                        // of 90.
                                        平均音量bar.Value = 平均音量を取得();
                                        // Stores the new baseline, so the next drag of the average
                                        // bar computes its delta from this value and not from the
                                        // old one.
                                        直前の平均音量 = 平均音量bar.Value;
                                    }

                                    // -1 means no channel was found; the message is sent only for
                                    // a known channel.
                                    if (0 <= 音量楽器情報list[(int)trackbar.Tag].チャンネル)
                                    {
                                        //音量変更
                                        デバイス.Send(new ChannelMessage(
                                            ChannelCommand.Controller,
                                            音量楽器情報list[(int)trackbar.Tag].チャンネル,
                                            7,
                                            音量楽器情報list[(int)trackbar.Tag].音量));
                                    }
                                }
                            }
                            finally
                            {
                                // Cleared in finally, so an exception inside the handler cannot
                                // leave the average bar handler blocked.
                                トラック音量変更中 = false;
                            }
                        });
                        //音量0の時のピアノ鍵盤の色消し対策
                        volumeBar.ValueChanged += new EventHandler((sender, e) =>
                        {
                            // ValueChanged fires for both code and user changes. When this bar
                            // reaches 0, NoteOff for keys 21–108 (the 88-key range) is sent to
                            // this track's keyboard only, not the device. This clears keys that
                            // stay lit, because メッセージ再生 stops forwarding to keyboards of silent
                            // tracks.
                            try
                            {
                                for (int i = 0; i < 音量楽器情報list.Length; i++)
                                {
                                    // Finds the entry whose index equals the bar's Tag. The
                                    // entry's 有効トラックidx then selects the keyboard and its チャンネル
                                    // labels the NoteOff messages.
                                    if (音量楽器情報list[i].有効トラック && ((TrackBar)sender).Value == 0 && (int)((TrackBar)sender).Tag == i)
                                    {
                                        for (int j = 21; j <= 108; j++)
                                        {
                                            ピアノlist[音量楽器情報list[i].有効トラックidx].Send(new ChannelMessage(ChannelCommand.NoteOff, 音量楽器情報list[i].チャンネル, j, 0));
                                        }
                                    }
                                }
                            }
                            catch { }
                        });
                        // Row controls are collected in this list and added to the panel in one
                        // AddRange after the loop.
                        control.Add(volumeBar);

                        //トラック名ラベルの作成と楽器番号の取得
                        string name = string.Empty;
                        string instrumentName = string.Empty;
                        // The first TrackName meta event is decoded as UTF-8. Bytes in another
                        // encoding decode to U+FFFD, which is a symbol character, so the regex
                        // check below rejects such a name and the label shows only the instrument.
                        foreach (var midiEvent in track.Iterator())
                        {
                            if (midiEvent.MidiMessage.MessageType == MessageType.Meta)
                            {
                                if (midiEvent.MidiMessage is MetaMessage meta)
                                {
                                    //トラック名を取得する
                                    if (meta.MetaType == MetaType.TrackName)
                                    {
                                        //トラック名のバイト配列をstring型に変換する
                                        name = Encoding.UTF8.GetString(meta.GetBytes());
                                        break;
                                    }
                                }
                            }
                        }
                        // The first ProgramChange in the track sets both the instrument and the
                        // channel. The channel stored for the track is then taken from this
                        // message, while the two dictionaries keep the channel found by the note
                        // search.
                        foreach (var midiEvent in track.Iterator())
                        {
                            //チャンネルメッセージの場合
                            if (midiEvent.MidiMessage.MessageType == MessageType.Channel)
                            {
                                if (midiEvent.MidiMessage is ChannelMessage message && message.Command == ChannelCommand.ProgramChange)
                                {
                                    //楽器変更メッセージの場合
                                    //チャンネル番号を取得
                                    channel = message.MidiChannel;
                                    //素の音色番号を取得
                                    instrument = message.Data1;
                                    // An in-range program number gives the GM name. Any other
                                    // value gives "不明", and a track with no ProgramChange leaves
                                    // the name empty.
                                    if (0 <= instrument && instrument < GM標準楽器名list.Length)
                                    {
                                        instrumentName += GM標準楽器名list[instrument];
                                        break;
                                    }
                                    instrumentName += "不明";
                                    break;
                                }
                            }
                        }
                        //日本語または英語
                        if (name.Trim().Length > 0
                            && 日本語英語正規表現.IsMatch(name)
                            && !name.Contains("version"))
                        {
                            // For example, a track named "Piano" using program 0 gets the two-line
                            // label "Piano", then "（アコースティック ピアノ）". Names with other characters,
                            // blank names, or names containing "version" show only the instrument
                            // name.
                            instrumentName = name + "\r\n（" + instrumentName + "）";
                        }

                        // The label sits at x 20 on the same row as the volume bar; its text may
                        // span two lines when a track name is included.
                        Label トラック名ラベル = new()
                        {
                            //外観
                            Size = 平均音量bar.Size,
                            Location = new Point(20, volumeBar.Top),
                            //トラック名
                            Text = instrumentName
                        };
                        control.Add(トラック名ラベル);

                        //音色コンボックスの作成
                        ComboBox 音色combo = new()
                        {
                            //外観
                            Size = 平均音量bar.Size,
                            Location = new Point(トラック名ラベル.Right + 40, volumeBar.Top+3),
                            DropDownStyle = ComboBoxStyle.DropDownList,
                            //どのトラック番号か
                            Tag = コントロールidx,
                        };
                        // The combo is placed 40 px to the right of the label and 3 px lower,
                        // aligned with the bar row.
                        control.Add(音色combo);

                        //リストを追加
                        音色combo.Items.AddRange(GM標準楽器名list);

                        //変更後の値のハンドラを追加
                        音色combo.SelectedIndexChanged += new EventHandler((sender, e) =>
                        {
                            //変更後の値
                            ComboBox combo = (ComboBox)sender;
                            // The items are the GM list in order, so SelectedIndex is the GM
                            // program number sent in the ProgramChange.
                            int 楽器 = combo.SelectedIndex;
                            //対応するトラックの楽器変更
                            if (combo.Tag != null && !再生準備中)
                            {
                                //フラグをONにしてボタンをEnabledにする。
                                楽器変更あり = true;
                                // Setting the flag makes メッセージ再生 drop the file's own ProgramChange
                                // messages, so the chosen instrument is not replaced at the
                                // sequence's next program change.
                                楽器初期化button.Enabled = true;
                                //トラック音量情報の更新
                                音量楽器情報list[(int)combo.Tag].楽器 = combo.SelectedIndex;

                                //楽器変更
                                デバイス.Send(new ChannelMessage(
                                    ChannelCommand.ProgramChange,
                                    音量楽器情報list[(int)combo.Tag].チャンネル,
                                    音量楽器情報list[(int)combo.Tag].楽器));
                            }
                        });

                        if (0 <= instrument && instrument < GM標準楽器名list.Length)
                        {
                            // Raises SelectedIndexChanged, but 再生準備中 is still true, so the file's
                            // instrument is neither flagged as a user change nor sent.
                            音色combo.SelectedIndex = instrument;
                        }

                        //鍵盤の作成
                        PianoControl piano = new()
                        {
                            //外観
                            //フォームの横幅に合わせている
                            Size = new Size(370 + Width - 1125, 30),
                            Location = new Point(volumeBar.Right + 30, volumeBar.Top + 3),
                            NoteOnColor = Color.FromArgb(0, 153, 255),
                            //フォームに張り付ける
                            //フォームの横幅を変えたら広がる
                            Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right,
                            //どのトラックに対応しているか
                            Tag = コントロールidx
                        };
                        //ハンドラを追加
                        piano.PianoKeyDown += new EventHandler<PianoKeyEventArgs>(ピアノ_PianoKeyDown);
                        // Both keyboard handlers read the keyboard's Tag, which is the sequence
                        // track index, to look up that track's channel, volume and instrument.
                        piano.PianoKeyUp += new EventHandler<PianoKeyEventArgs>(ピアノ_PianoKeyUp);
                        // Appended in valid-track order, so the keyboard's position in the list
                        // equals the current トラックカウンタ.
                        ピアノlist.Add(piano);

                        //音量楽器情報listの更新
                        音量楽器情報list[コントロールidx].有効トラック = true;
                        // Links this entry to its keyboard. メッセージ再生 and the volume-0 handler use
                        // this link to reach the right keyboard.
                        音量楽器情報list[コントロールidx].有効トラックidx = トラックカウンタ;
                        音量楽器情報list[コントロールidx].チャンネル = channel;
                        音量楽器情報list[コントロールidx].音量 = volume;
                        音量楽器情報list[コントロールidx].楽器 = instrument;

                        //トラックカウンタをカウントアップ
                        トラックカウンタ++;

                    }
                }
                // Keyboards are added after the other row controls. The Sequence is then assigned
                // to the sequencer, and the initial-state copy is taken before any saved state is
                // restored, so the reset buttons return to the file's own values.
                パネル.Controls.AddRange(control.ToArray());
                パネル.Controls.AddRange((from piano in ピアノlist
                                          select (Control)piano).ToArray());

                //シーケンス割り当て
                シーケンサ.Sequence = シーケンス;

                //初期音量楽器状態の記録
                初期音量楽器情報list = 音量楽器情報listのコピー(音量楽器情報list);

                //存在しないパスは保存音量楽器情報リストから削除する
                for (int i = 保存音量楽器情報list.Count - 1; 0 <= i; i--)
                {
                    // The loop runs backwards so that RemoveAt does not shift entries that have
                    // not yet been checked.
                    if (!File.Exists(保存音量楽器情報list[i].フルパス))
                    {
                        保存音量楽器情報list.RemoveAt(i);
                    }
                }
                // 保存音量楽器情報listへの追加 keeps at most one entry per path, so the first match is the
                // only one.
                for (int 保存音量楽器情報idx = 0; 保存音量楽器情報idx < 保存音量楽器情報list.Count; 保存音量楽器情報idx++)
                {
                    // A saved entry is applied only when its track count equals the file's. A file
                    // that changed its track count since the last session starts from its own
                    // values.
                    if (保存音量楽器情報list[保存音量楽器情報idx].フルパス == フルパス
                        && 保存音量楽器情報list[保存音量楽器情報idx].音量楽器情報list.Length == 音量楽器情報list.Length)
                    {
                        for (int 音量楽器情報idx = 0; 音量楽器情報idx < 音量楽器情報list.Length; 音量楽器情報idx++)
                        {
                            //音量が変更されているかのフラグを立てる
                            if (保存音量楽器情報list[保存音量楽器情報idx].音量楽器情報list[音量楽器情報idx].音量
                                != 初期音量楽器情報list[音量楽器情報idx].音量)
                            {
                                // Any saved volume that differs from the file's value sets the
                                // flag. For example, a track saved at 60 whose file value is 100
                                // enables the volume reset button.
                                音量変更あり = true;
                            }
                            //楽器が変更されているかのフラグを立てる
                            if (保存音量楽器情報list[保存音量楽器情報idx].音量楽器情報list[音量楽器情報idx].楽器
                                != 初期音量楽器情報list[音量楽器情報idx].楽器)
                            {
                                楽器変更あり = true;
                            }
                        }
                        //前回再生したときの音量楽器情報の回復
                        音量楽器情報list = 音量楽器情報listのコピー(保存音量楽器情報list[保存音量楽器情報idx].音量楽器情報list);
                        //前回の調整状態に戻す
                        for (int 音量楽器情報idx = 0; 音量楽器情報idx < 音量楽器情報list.Length; 音量楽器情報idx++)
                        {
                            // Each control row is matched to its entry through Tag, then the saved
                            // value is pushed into the control.
                            foreach (Control control2 in パネル.Controls)
                            {
                                //音量トラックバー
                                if (control2 is TrackBar 音量トラックバー
                                    && control2.Tag != null)
                                {
                                    // Tag is parsed from its string form because the designer
                                    // controls carry the string "-1" and the generated ones carry
                                    // an int. "-1" never equals a track index.
                                    if (int.Parse(control2.Tag.ToString()!) == 音量楽器情報idx)
                                    {
                                        // Assigning Value raises ValueChanged but not Scroll, so
                                        // nothing is sent here. The restored volumes reach the
                                        // device through 全トラック音量楽器変更 when playback starts.
                                        音量トラックバー.Value = 音量楽器情報list[音量楽器情報idx].音量;
                                    }
                                }
                                //楽器コンボボックス
                                else if (control2 is ComboBox 楽器コンボボックス
                                    && control2.Tag != null)
                                {
                                    if (int.Parse(control2.Tag.ToString()!) == 音量楽器情報idx)
                                    {
                                        // SelectedIndexChanged fires, but 再生準備中 blocks it. The
                                        // restored instruments are sent later, at the start of
                                        // playback.
                                        楽器コンボボックス.SelectedIndex = 音量楽器情報list[音量楽器情報idx].楽器;
                                    }
                                }
                            }
                        }
                        // Stops after the matching entry; only the first match is applied.
                        break;
                    }
                }

                再生button.Enabled = true;
                楽器初期化button.Enabled = 楽器変更あり;
                音量初期化button.Enabled = 音量変更あり;
                // The designer creates the average bar hidden; it is shown once a file is loaded.
                平均音量bar.Visible = true;
                //平均音量を取得（ファイルの平均音量 と 個々のトラック音量楽器 で必ずしも一緒にならないので）
                平均音量bar.Value = 平均音量を取得();
                // Assigned while 再生準備中 is still true, so 平均音量bar_ValueChanged returns without
                // touching the track bars; the baseline is then synced to the shown value.
                直前の平均音量 = 平均音量bar.Value;

                //ピアノ幅（全トラック音量bar変更時にピアノ幅の調整がなされるように、平均音量barのvalue初期化の後で実行する）
                foreach (PianoControl piano in ピアノlist)
                {
                    // Width is tied to the form width: 370 at the 1125 px minimum form width, 545
                    // at a width of 1300. The Right anchor then stretches the keyboard as the
                    // window is resized.
                    piano.Width = 370 + Width - 1125;
                }
            }
            catch (Exception)
            {
                // Any exception in the load ends here, from an unreadable MIDI file to a failure
                // while building rows; no rethrow happens.
                MessageBox.Show("MIDIファイルを読み込めませんでした。", Program.アプリ名, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                // フォーム再描画を再開
                Cursor = Cursors.Default;
                ResumeLayout();
                // Cleared last, after layout resumes, so handlers fired during layout are still
                // blocked.
                再生準備中 = false;
            }
        }

        /// <summary>
        /// コントロールの破棄（不定な数なので）
        /// Panel内のTrackBar、Label、ComboBox、PianoControlを削除する
        /// </summary>
        private void コントロールの破棄()
        {
            // Removes the rows built by 再生準備. The designer's average bar, header labels and reset
            // buttons stay in the panel.
            try
            {
                // The match is on the exact type, so subclasses are not collected. The query is
                // copied into a list first, so removing controls does not change the collection
                // being enumerated.
                List<Control> controlList = [.. (from Control c in パネル.Controls
                                             where new[] {
                     typeof(TrackBar),
                     typeof(Label),
                     typeof(ComboBox),
                     typeof(PianoControl)
                 }.Contains(c.GetType())
                                             select c)];
                foreach (Control control in controlList)
                {
                    if (control is TrackBar trackBar)
                    {
                        //平均音量barはDesignerで作っているので除外
                        if (trackBar.Name == "平均音量bar")
                        {
                            // The average bar is the only TrackBar kept; it is recognized by its
                            // designer Name.
                            continue;
                        }
                    }
                    else if (control is Label label)
                    {
                        //Designerで作っている見出しラベル（Tag属性が-1）は除外
                        if (label.Tag != null
                            && label.Tag.ToString() == "-1")
                        {
                            // Designer header labels carry the Tag "-1" and are kept; generated
                            // track labels have no Tag.
                            continue;
                        }
                    }

                    //コントロールの破棄
                    control.Dispose();
                    //コントロールを削除
                    パネル.Controls.Remove(control);
                }
            }
            catch { }
        }

        /// <summary>有効トラックの音量の平均値を返す。</summary>
        /// <returns>有効トラックの音量の平均値</returns>
        private int 平均音量を取得()
        {
            // Integer average over valid tracks only, clamped to 0–127. For example, volumes 100,
            // 90 and 81 give 271 / 3 = 90. With no valid track the division by zero throws, and
            // the catch returns 100; a null sequence also ends there.
            try
            {
                //有効トラックの音量の合計値
                int 音量合計 = 0;
                //有効トラックの数
                int 有効トラック数 = 0;
                for (int i = 0; i < シーケンス.Count; i++)
                {
                    if (音量楽器情報list[i].有効トラック)
                    {
                        音量合計 += 音量楽器情報list[i].音量;
                        有効トラック数 ++ ;
                    }
                }
                return Math.Min(127, Math.Max(0, 音量合計 / 有効トラック数));
            }
            catch
            {
                return 100;
            }
        }

        /// <summary>
        /// 再生button_Click
        /// </summary>
        private void 再生button_Click(object sender, EventArgs e)
        {
            // The button text serves as the play/stop state, and other methods call this handler
            // with null arguments to toggle it. Both checks below show a message and return, which
            // leaves the buttons unchanged.
            try
            {
                //開くボタンでファイル選択していない場合の対策
                if (シーケンス == null)
                {
                    MessageBox.Show("MIDIファイルを開いてください。");
                    return;
                }
                // The file may have been moved or deleted since it was loaded; the Sequence held
                // in memory is not used in that case.
                if (!File.Exists(フルパス))
                {
                    MessageBox.Show("指定のMIDIファイルが存在しません。");
                    // On play, the timer starts and then the sequencer, and the user overrides are
                    // sent after the start. On stop, both halt. Afterwards the seek bar and pause
                    // button are enabled only while playing, and the pause button always returns
                    // to its unpaused text.
                    return;
                }

                //シークbarの初期化
                シークbar.Value = 0;

                //再生/停止
                if (再生button.Text == "再生")
                {
                    //シークタイマの開始
                    シークtimer.Start();
                    //再生開始
                    シーケンサ.Start();
                    //全トラック音量楽器変更
                    全トラック音量楽器変更();
                    //ボタンのテキストを「停止」に変更
                    再生button.Text = "停止";
                }
                else
                {
                    //シークタイマの停止
                    シークtimer.Stop();
                    //再生の停止（現在再生中のすべてのシーケンスデータを停止）
                    シーケンサ.Stop();
                    //ボタンのテキストを「再生」に変更
                    再生button.Text = "再生";
                }

                // 再生中以外はシークbarを無効化
                シークbar.Enabled = (再生button.Text == "停止");
                //再生中以外はPauseボタンを無効化
                一時停止button.Enabled = (再生button.Text == "停止");
                //再生開始時に一時停止だった場合でも「一時停止」ボタンの状態を再生中に戻す
                一時停止button.Text = "一時停止";
            }
            catch { }
        }

        /// <summary>
        /// 一時停止button_Click
        /// </summary>
        private void 一時停止button_Click(object sender, EventArgs e)
        {
            // Toggles on the button text. Stop halts the sequencer and Continue resumes it; the
            // seek timer is paused and resumed alongside it.
            try
            {
                if (一時停止button.Text == "一時停止")
                {
                    //シークタイマの停止
                    シークtimer.Stop();
                    //再生の一時停止（現在再生中のすべてのシーケンスデータを一時停止）
                    シーケンサ?.Stop();
                    //ボタンのテキストを「再開」に変更
                    一時停止button.Text = "再開";
                }
                else
                {
                    //シークタイマの開始
                    シークtimer.Start();
                    //再生の再開
                    シーケンサ?.Continue();
                    //ボタンのテキストを「一時停止」に変更
                    一時停止button.Text = "一時停止";
                }
            }
            catch { }
        }

        /// <summary>
        /// 楽器初期化button_Click
        /// </summary>
        private void 楽器初期化button_Click(object sender, EventArgs e)
        {
            // Runs only when the current and initial lists have the same length, that is, both
            // come from the same load.
            try
            {
                //楽器の初期化
                if (音量楽器情報list.Length == 初期音量楽器情報list.Length)
                {
                    for (int i = 0; i < 音量楽器情報list.Length; i++)
                    {
                        音量楽器情報list[i].楽器 = 初期音量楽器情報list[i].楽器;
                        foreach (Control control in パネル.Controls)
                        {
                            //楽器コンボボックス
                            if (control is ComboBox 楽器コンボボックス
                                && control.Tag != null)
                            {
                                if (int.Parse(control.Tag.ToString()!) == i)
                                {
                                    // The combo handler fires here because 再生準備中 is false. It
                                    // sends the ProgramChange and sets 楽器変更あり and the button
                                    // again, which is why both are cleared inside the loop and
                                    // once more after it.
                                    楽器コンボボックス.SelectedIndex = 音量楽器情報list[i].楽器;
                                }
                            }
                        }
                        //フラグをOFFにしてボタンをDisabledにする。
                        楽器変更あり = false;
                        楽器初期化button.Enabled = false;
                    }
                    //フラグをOFFにしてボタンをDisabledにする。
                    楽器変更あり = false;
                    // Final clear, after the last combo assignment may have set the flag again.
                    楽器初期化button.Enabled = false;
                }
            }
            catch { }
        }

        /// <summary>
        /// 音量初期化button_Click
        /// </summary>
        private void 音量初期化button_Click(object sender, EventArgs e)
        {
            // The flag is set first, so assigning the average bar below does not make its handler
            // shift every track again.
            try
            {
                //トラック音量barの変更中フラグ
                //トラック音量barの値を設定している間、平均音量barの変更処理を行わない
                トラック音量変更中 = true;

                if (音量楽器情報list.Length == 初期音量楽器情報list.Length)
                {
                    for (int i = 0; i < 音量楽器情報list.Length; i++)
                    {
                        //トラック音量情報の更新
                        音量楽器情報list[i].音量 = 初期音量楽器情報list[i].音量;
                        foreach (Control control in パネル.Controls)
                        {
                            //音量トラックバー
                            if (control is TrackBar 音量トラックバー
                                && control.Tag != null)
                            {
                                if (int.Parse(control.Tag.ToString()!) == i)
                                {
                                    // Assigning Value raises ValueChanged (clearing lit keys when
                                    // the value is 0) but not Scroll, so the restored volume is
                                    // sent later, as a batch.
                                    音量トラックバー.Value = 音量楽器情報list[i].音量;
                                }
                            }
                        }
                    }
                    平均音量bar.Value = 平均音量を取得();
                    // The baseline is synced, so the next average-bar drag starts its delta from
                    // the restored average.
                    直前の平均音量 = 平均音量bar.Value;
                    //初期化した音量を送る
                    全トラック音量楽器変更();
                    //フラグをOFFにしてボタンをDisabledにする。
                    音量変更あり = false;
                    // The flag is cleared only after 全トラック音量楽器変更 has run, because that method
                    // sends volumes only while the flag is true.
                    音量初期化button.Enabled = false;
                }
            }
            finally
            {
                //変更中フラグを戻す
                トラック音量変更中 = false;
            }
        }

        /// <summary>
        /// 音量楽器情報を保存音量楽器情報listへ追加（登録/更新）する。
        /// </summary>
        private void 保存音量楽器情報listへの追加()
        {
            // Records the settings of the loaded file, replacing any earlier entry for the same
            // path; the list ends up with the most recently saved file last.
            try
            {
                if (フルパス != null)
                {
                    //前回と同じファイルの古いデータは破棄
                    for (int i = 0; i < 保存音量楽器情報list.Count; i++)
                    {
                        // At most one entry per path exists, so removing the first match is
                        // enough.
                        if (保存音量楽器情報list[i].フルパス == フルパス)
                        {
                            保存音量楽器情報list.RemoveAt(i);
                            break;
                        }
                    }
                    保存音量楽器情報 保存音量楽器 = new()
                    {
                        フルパス = フルパス,
                        音量楽器情報list = 音量楽器情報listのコピー(音量楽器情報list)
                    };
                    // A deep copy is stored, so later edits to the current list do not change the
                    // saved entry.
                    保存音量楽器情報list.Add(保存音量楽器);
                }
            }
            catch { }
        }

        /// <summary>
        /// 音量楽器情報listのコピー
        /// 音量楽器情報listの複製を返さないと「等号＝」のときと同じ参照になるので注意。
        /// </summary>
        private static 音量楽器情報[] 音量楽器情報listのコピー(音量楽器情報[] コピー元音量楽器情報list)
        {
            // Builds new element objects field by field. The initial-state copy and the saved
            // copies stay independent of the live list, which the handlers edit in place.
            音量楽器情報[] 音量楽器情報list = new 音量楽器情報[コピー元音量楽器情報list.Length];
            for (int i = 0; i < コピー元音量楽器情報list.Length; i++)
            {
                音量楽器情報list[i] = new 音量楽器情報()
                {
                    有効トラック = コピー元音量楽器情報list[i].有効トラック,
                    有効トラックidx = コピー元音量楽器情報list[i].有効トラックidx,
                    チャンネル = コピー元音量楽器情報list[i].チャンネル,
                    音量 = コピー元音量楽器情報list[i].音量,
                    楽器 = コピー元音量楽器情報list[i].楽器,
                };
            }
            return 音量楽器情報list;
        }

        /// <summary>
        /// シークbar_Scroll
        /// </summary>
        private void シークbar_Scroll(object sender, ScrollEventArgs e)
        {
            // While the thumb is held, シーク中 keeps the timer from moving it. On release, EndScroll
            // moves the sequencer to the new position, in ticks, matching the Maximum set from
            // GetLength.
            try
            {
                //バーをマウスで離したタイミングで発生する
                if (e.Type == ScrollEventType.EndScroll)
                {
                    シーケンサ.Position = e.NewValue;
                    シーク中 = false;
                }
                //バーをマウスでつかんでいる間中はこっち
                else
                {
                    シーク中 = true;
                }
            }
            catch { }
        }

        /// <summary>
        /// シークbar_ValueChanged
        /// </summary>
        private void シークbar_ValueChanged(object sender, EventArgs e)
        {
            try
            {
                // Reaching the end toggles the play button handler; during playback that stops
                // playback and resets the bar to 0.
                if (シークbar.Value == シークbar.Maximum)
                {
                    再生button_Click(null, null);
                }
            }
            catch { }
        }

        /// <summary>
        /// シークtimer_Tick
        /// </summary>
        private void シークtimer_Tick(object sender, EventArgs e)
        {
            try
            {
                // Ticks every 1000 ms. Math.Min keeps Value at or below Maximum, since assigning a
                // larger value to a scroll bar throws.
                if (!シーク中)
                {
                    //再生バーに再生中の位置を反映
                    シークbar.Value = Math.Min(シーケンサ.Position, シークbar.Maximum);
                }
            }
            catch { }
        }

        /// <summary>
        /// 平均音量bar_ValueChanged
        /// </summary>
        private void 平均音量bar_ValueChanged(object sender, EventArgs e)
        {
            //平均値が増減値だけ変わるように、各トラック音量を1ずつ増減させた値のリストを返す
            List<トラック音量bar値> 平均値の増減(List<トラック音量bar値> トラック音量bar値list, int 増減値)
            {
                // Moves every volume by 1 per round in the needed direction until the average has
                // shifted by 増減値, clamped to 0–127. For example, 100 and 120 with +10: seven
                // rounds reach 107 and 127 (+7), then only the first can rise, +0.5 per round,
                // until 113 and 127 reach +10 after 13 rounds.
                List<トラック音量bar値> 調整値list = [];
                int[] 元の音量list = new int[トラック音量bar値list.Count];
                for (int i = 0; i < トラック音量bar値list.Count; i++)
                {
                    元の音量list[i] = トラック音量bar値list[i].音量;
                }
                //元の平均値
                double 元の平均 = 元の音量list.Average();
                // Works on a copy of the volumes; the original average stays fixed as the
                // reference for every round.
                List<int> 音量list = 元の音量list.ToList();
                //最大1000回まで調整する
                for (int 回数 = 0; 回数 < 1000; 回数++)
                {
                    double 現在の増減 = 音量list.Average() - 元の平均;
                    // Treats the target as reached once the shift is within 1e-06, which allows
                    // for the floating-point average.
                    if (Math.Abs(現在の増減 - 増減値) < 1e-06)
                    {
                        break;
                    }
                    // The direction is recomputed each round, so an overshoot is walked back on
                    // the next round.
                    int 方向 = Math.Sign(増減値 - 現在の増減);
                    int 変更数 = 0;
                    for (int i = 0; i < 音量list.Count; i++)
                    {
                        if (方向 > 0)
                        {
                            if (音量list[i] < 127)
                            {
                                音量list[i]++;
                                変更数++;
                            }
                        }
                        else if (方向 < 0 && 音量list[i] > 0)
                        {
                            音量list[i]--;
                            変更数++;
                        }
                    }
                    //これ以上変更できない場合は終了
                    if (変更数 == 0)
                    {
                        // Ends early once every volume is at the bound in the needed direction,
                        // for example all at 127 while raising.
                        break;
                    }
                }
                for (int i = 0; i < 音量list.Count; i++)
                {
                    調整値list.Add(new トラック音量bar値()
                    {
                        トラックidx = トラック音量bar値list[i].トラックidx,
                        音量 = 音量list[i]
                    });
                }
                // Returns the volumes paired with their track indices, in the same order as the
                // input.
                return 調整値list;
            }

            try
            {
                // Skipped during loading and whenever a track bar or the volume reset is driving
                // the average bar, so assigning the average bar from code does not redistribute
                // volumes.
                if (トラック音量変更中 || 再生準備中)
                {
                    return;
                }
                // While set, the track bar Scroll handlers leave the average bar alone.
                平均音量変更中 = true;
                //調整用全トラック音量barの値記録用（パネルコントロール参照使用の場合そのタイミングで音量が未更新になるので、調整用の値リストに記録しておいて反映する）
                List<トラック音量bar値> 調整前トラック音量bar値list = [];
                // Collects the generated track bars with their current values; the designer
                // average bar is excluded by name.
                foreach (Control control in パネル.Controls)
                {
                    if (control is TrackBar trackBar)
                    {
                        if (trackBar.Name != "平均音量bar")//Designerで作っているので除外
                        {
                            if (trackBar.Tag != null)
                            {
                                調整前トラック音量bar値list.Add(new トラック音量bar値()
                                {
                                    トラックidx = (int)trackBar.Tag,
                                    音量 = trackBar.Value
                                });
                            }
                        }
                    }
                }
                //値の調整
                List<トラック音量bar値> トラック音量bar調整値list = 平均値の増減(調整前トラック音量bar値list, 平均音量bar.Value - 直前の平均音量);
                //最大最小の場合のトラック音量barの値
                void 最大最小の場合の調整(int averageValue)
                {
                    // At the extremes 0 and 127, every track bar is forced to that exact value,
                    // since the stepwise adjustment stops as soon as the average matches and can
                    // leave tracks apart.
                    foreach (Control control in パネル.Controls)
                    {
                        if (control is TrackBar trackBar)
                        {
                            if (trackBar.Name != "平均音量bar")//Designerで作っているので除外
                            {
                                // Only generated bars carry an int Tag; the designer bar's "-1"
                                // string does not match this pattern.
                                if (control.Tag is int 音量楽器情報idx)
                                {
                                    //もし調整値リストがあったら
                                    if (トラック音量bar調整値list.FirstOrDefault(値 => 値.トラックidx == 音量楽器情報idx) != null)
                                    {
                                        // Both the bar and the stored volume are updated, so the
                                        // stored state matches what is shown.
                                        trackBar.Value = averageValue;
                                        音量楽器情報list[音量楽器情報idx].音量 = averageValue;
                                    }
                                }
                            }
                        }
                    }
                }

                // Writes the adjusted values back. Assigning Value raises ValueChanged but not
                // Scroll, so no per-track send happens here.
                foreach (Control control in パネル.Controls)
                {
                    if (control is TrackBar trackBar)
                    {
                        if (trackBar.Name != "平均音量bar")//Designerで作っているので除外
                        {
                            if (trackBar.Tag != null)
                            {
                                foreach (トラック音量bar値 trackVolumeBarValue in トラック音量bar調整値list)
                                {
                                    if (trackVolumeBarValue.トラックidx == (int)trackBar.Tag)
                                    {
                                        // The stored volume is updated along with the bar, because
                                        // 全トラック音量楽器変更 sends from the stored list, not from the
                                        // controls.
                                        trackBar.Value = trackVolumeBarValue.音量;
                                        音量楽器情報list[trackVolumeBarValue.トラックidx].音量 = trackVolumeBarValue.音量;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
                // The baseline is updated before the extreme-value pass, so the next change
                // measures its delta from the value just applied.
                直前の平均音量 = 平均音量bar.Value;
                if (平均音量bar.Value == 0 || 平均音量bar.Value == 127)
                {
                    //最大最小の場合のトラック音量barの値
                    最大最小の場合の調整(平均音量bar.Value);
                }

                //フラグをONにしてボタンをEnabledにする。
                音量変更あり = true;
                // All valid tracks' volumes are sent at once, and the file's own volume messages
                // are dropped from now on.
                音量初期化button.Enabled = true;
                //使用中のトラックの音量楽器変更を行う
                全トラック音量楽器変更();
            }
            finally
            {
                // Always cleared, so track bar Scroll handlers resume updating the average bar.
                平均音量変更中 = false;
            }
        }

        /// <summary>全トラック音量楽器変更</summary>
        private void 全トラック音量楽器変更()
        {
            // Sends nothing unless a flag is set; without overrides, the file's own messages
            // already set volume and program.
            try
            {
                if (シーケンス != null)
                {
                    //チェンジ用
                    if (音量変更あり || 楽器変更あり)
                    {
                        for (int i = 0; i < シーケンス.Count; i++)
                        {
                            // Only valid tracks with a known channel are sent. Two tracks on the
                            // same channel both send, so the later track's value is the one left
                            // in effect.
                            if (音量楽器情報list[i].有効トラック && 0 <= 音量楽器情報list[i].チャンネル)
                            {
                                //音量変更
                                if (音量変更あり)
                                {
                                    // Controller 7 carries the stored 0–127 volume for the track's
                                    // channel.
                                    デバイス.Send(new ChannelMessage(ChannelCommand.Controller, 音量楽器情報list[i].チャンネル, 7, 音量楽器情報list[i].音量));
                                }
                                //楽器変更
                                if (楽器変更あり)
                                {
                                    // ProgramChange carries the stored GM program number for the
                                    // track's channel.
                                    デバイス.Send(new ChannelMessage(ChannelCommand.ProgramChange, 音量楽器情報list[i].チャンネル, 音量楽器情報list[i].楽器));
                                }
                            }
                        }
                    }
                }
            }
            catch { }
        }

        /// <summary>Iniファイルの書き込み</summary>
        private void Iniファイルの書き込み()
        {
            // Writes the ini file in a fixed line order that Iniファイルの読み込み reads back line by line.
            // Any exception is swallowed, and the streams are closed in finally.
            try
            {
                // Creates the settings folder when it is missing, so the file can be created on
                // first close.
                string? ディレクトリ = Path.GetDirectoryName(Iniファイルのパス);
                if (ディレクトリ != null && !Directory.Exists(ディレクトリ))
                {
                    // フォルダ作成
                    Directory.CreateDirectory(ディレクトリ);
                }

                // FileMode.Create truncates an existing file, so the whole file is rewritten each
                // time.
                ファイル書込ストリーム = new FileStream(Iniファイルのパス, FileMode.Create, FileAccess.Write);
                ストリームライタ = new StreamWriter(ファイル書込ストリーム, ShiftJISエンコーディング);

                //暗号化キー
                暗号化キー = DateTime.Now.Minute / 3;
                // A key from 0 to 19 is derived from the current minute (minute 47 gives 15). It
                // is written first, so the reader can decode the paths that follow.
                ストリームライタ.WriteLine(暗号化キー);

                //フォームの座標
                ストリームライタ.WriteLine(メインformX);
                // The window geometry takes four lines, X, Y, width, height, followed by the
                // topmost flag and the last used file path.
                ストリームライタ.WriteLine(メインformY);
                ストリームライタ.WriteLine(メインformW);
                ストリームライタ.WriteLine(メインformH);
                //最前面表示
                ストリームライタ.WriteLine(最前面表示);
                //前回のファイルパス
                ストリームライタ.WriteLine(ファイルのパス!);

                //音量楽器情報listの件数
                ストリームライタ.WriteLine(保存音量楽器情報list.Count);
                // Each entry is the encoded path, the track count, then five lines per track. A
                // file with 3 tracks thus takes 2 + 15 = 17 lines.
                for (int i = 0; i < 保存音量楽器情報list.Count; i++)
                {
                    // Paths are stored through 暗号化, so they can contain any character without
                    // breaking the line-based layout.
                    ストリームライタ.WriteLine(暗号化(保存音量楽器情報list[i].フルパス!));
                    ストリームライタ.WriteLine(保存音量楽器情報list[i].音量楽器情報list.Length);
                    for (int j = 0; j < 保存音量楽器情報list[i].音量楽器情報list.Length; j++)
                    {
                        //音量楽器情報list
                        ストリームライタ.WriteLine(保存音量楽器情報list[i].音量楽器情報list[j].有効トラック);
                        ストリームライタ.WriteLine(保存音量楽器情報list[i].音量楽器情報list[j].有効トラックidx);
                        ストリームライタ.WriteLine(保存音量楽器情報list[i].音量楽器情報list[j].チャンネル);
                        ストリームライタ.WriteLine(保存音量楽器情報list[i].音量楽器情報list[j].音量);
                        ストリームライタ.WriteLine(保存音量楽器情報list[i].音量楽器情報list[j].楽器);
                    }
                }
                // A closing marker is written after the entries; the reader stops after the last
                // entry and does not read it.
                ストリームライタ.WriteLine(暗号化("読込終了"));
            }
            catch { }
            finally
            {
                // Closed in finally, even when a write fails partway.
                ストリームライタ?.Close();
                ファイル書込ストリーム?.Close();
            }
        }

        /// <summary>iniファイルの読み込み</summary>
        private void Iniファイルの読み込み()
        {
            // Reads the ini in the order written by Iniファイルの書き込み. A missing folder is created, a
            // missing file yields defaults, and any parse error falls back to defaults with an
            // empty list.
            try
            {
                //iniファイルが保存されているフォルダ
                bool ファイルフォルダあり = Directory.Exists(Iniフォルダのパス);
                // Existence is checked before the folder is created, so the message below
                // distinguishes a first run from a deleted ini file.
                if (!ファイルフォルダあり)
                {
                    //無ければフォルダを作る
                    Directory.CreateDirectory(Iniフォルダのパス);
                }

                if (!File.Exists(Iniファイルのパス))
                {
                    // The message appears only when the folder already existed; on a first run the
                    // defaults are applied silently.
                    if (ファイルフォルダあり)
                    {//iniのファイルフォルダはあるが、iniファイルが無い
                        MessageBox.Show("iniファイルが見つかりません。\r\n初期設定で起動します。", Program.アプリ名, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                    Iniファイルに書き込む変数の初期化();
                }
                else
                {
                    // Opened only when the file exists; reading goes through the same Shift_JIS
                    // encoding as writing.
                    ファイル読込ストリーム = new FileStream(Iniファイルのパス, FileMode.Open, FileAccess.Read);
                    ストリームリーダ = new StreamReader(ファイル読込ストリーム, ShiftJISエンコーディング);

                    //暗号化キー
                    暗号化キー = int.Parse(ストリームリーダ.ReadLine()!);

                    //フォームの座標
                    メインformX = int.Parse(ストリームリーダ.ReadLine()!);
                    // Each value is parsed from one line, and a null or malformed line throws into
                    // the catch below.
                    メインformY = int.Parse(ストリームリーダ.ReadLine()!);
                    メインformW = int.Parse(ストリームリーダ.ReadLine()!);
                    メインformH = int.Parse(ストリームリーダ.ReadLine()!);
                    //最前面表示
                    最前面表示 = bool.Parse(ストリームリーダ.ReadLine()!);
                    //前回のファイルパス
                    ファイルのパス = ストリームリーダ.ReadLine()!;

                    //★音量楽器情報の件数
                    保存音量楽器情報list = [];
                    // The list is rebuilt from the file; its count line says how many entries
                    // follow.
                    int 保存音量楽器情報Len = int.Parse(ストリームリーダ.ReadLine()!);
                    for (int i = 0; i < 保存音量楽器情報Len; i++)
                    {
                        保存音量楽器情報list.Add(new 保存音量楽器情報());
                        // Decoding relies on 暗号化キー, which was read from the first line.
                        保存音量楽器情報list.Last().フルパス = 復号(ストリームリーダ.ReadLine()!);
                        //音量楽器情報の件数
                        int 音量楽器情報len = int.Parse(ストリームリーダ.ReadLine()!);
                        // The track count sizes the array, and then five lines are read per track,
                        // in the field order they were written.
                        保存音量楽器情報list.Last().音量楽器情報list = new 音量楽器情報[音量楽器情報len];
                        for (int j = 0; j < 音量楽器情報len; j++)
                        {
                            //音量楽器情報list
                            保存音量楽器情報list.Last().音量楽器情報list[j] = new 音量楽器情報()
                            {
                                有効トラック = bool.Parse(ストリームリーダ.ReadLine()!),
                                有効トラックidx = int.Parse(ストリームリーダ.ReadLine()!),
                                チャンネル = int.Parse(ストリームリーダ.ReadLine()!),
                                音量 = int.Parse(ストリームリーダ.ReadLine()!),
                                楽器 = int.Parse(ストリームリーダ.ReadLine()!),
                            };
                        }
                    }
                }
            }
            catch
            {
                // Any read or parse failure restores the default window settings and discards the
                // partly read list.
                MessageBox.Show("iniファイルを読み込めませんでした。\r\n初期設定で起動します。", Program.アプリ名, MessageBoxButtons.OK, MessageBoxIcon.Information);
                Iniファイルに書き込む変数の初期化();
                保存音量楽器情報list = [];
            }
            finally
            {
                // Closed in finally, whether the read succeeded or not.
                ストリームリーダ?.Close();
                ファイル読込ストリーム?.Close();
            }
        }

        /// <summary>Iniファイルに書き込む変数の初期化</summary>
        private static void Iniファイルに書き込む変数の初期化()
        {
            // Default values: the -1000 coordinates make Form1_Load center the window, together
            // with a 773×578 size, topmost off and "C:" as the last path.
            try
            {
                メインformX = -1000;
                メインformY = -1000;
                メインformW = 773;
                メインformH = 578;
                //最前面表示
                最前面表示 = false;
                //前回のファイルパス
                ファイルのパス = "C:";
            }
            catch { }
        }

        /// <summary>暗号化</summary>
        /// <param name="文字列">暗号化する文字列</param>
        /// <returns></returns>
        internal static string 暗号化(string 文字列)
        {
            try
            {
                // Encodes the string as UTF-16LE bytes and writes them as hex without dashes; for
                // example, "A" becomes 41 00, giving "4100".
                string bytestrings = BitConverter.ToString(Encoding.Unicode.GetBytes(文字列)).Replace("-", "");
                StringBuilder bytestring = new();

                //暗号化
                for (int i = 0; i < bytestrings.Length; i++)
                {
                    // A char plus an int is an int, so each hex digit is appended as its decimal
                    // code plus the key. Hex digits have codes 48–70, and with a key of 0–19 every
                    // number lands in 48–89, always two digits. For example, '4' (52) with key 3
                    // gives "55".
                    bytestring.Append(bytestrings[i] + 暗号化キー);
                }
                return bytestring.ToString();
            }
            catch
            {
                // Failure returns "9999"; 復号 of that string does not give back a path, so the
                // saved entry no longer matches any file.
                return "9999";
            }
        }

        /// <summary>復号</summary>
        /// <param name="暗号">復号する文字列</param>
        /// <returns></returns>
        internal static string 復号(string 暗号)
        {
            // Reverses 暗号化 with the current 暗号化キー. Each two-digit number minus the key gives a hex
            // digit, and every four hex digits give one UTF-16LE code unit.
            try
            {
                if (暗号 == null)
                {
                    return "";
                }

                StringBuilder stringbuilder = new();

                //復号
                for (int i = 0; i < 暗号.Length; i += 2)
                {
                    // For example, "55" with key 3 gives 52, which is '4'. The input is read in
                    // pairs, so its length has to be even.
                    int code = int.Parse("" + 暗号[i] + 暗号[i + 1]) - 暗号化キー;
                    stringbuilder.Append((char)code);
                }

                // Now holds the hex string; a length that is not a multiple of 4 drops the
                // trailing digits.
                string 暗号2 = stringbuilder.ToString();
                int 代理 = 0;
                byte[] bytes = new byte[2];
                byte[] bytes2 = new byte[4];
                stringbuilder = new StringBuilder();
                for (int i = 0; i < 暗号2.Length / 4; i++)
                {
                    bytes[0] = Convert.ToByte("" + 暗号2[i * 4] + 暗号2[i * 4 + 1], 16);
                    bytes[1] = Convert.ToByte("" + 暗号2[i * 4 + 2] + 暗号2[i * 4 + 3], 16);
                    string str = Encoding.Unicode.GetString(bytes);
                    // A lone surrogate code unit decodes to U+FFFD. The first half is held, and
                    // when a second U+FFFD unit arrives, both halves are decoded together as one
                    // 4-byte pair.
                    if (str == "�")
                    {
                        if (代理 == 0)
                        {
                            代理 = 1;
                            bytes2[0] = bytes[0];
                            bytes2[1] = bytes[1];
                        }
                        else
                        {
                            代理 = 0;
                            bytes2[2] = bytes[0];
                            bytes2[3] = bytes[1];
                            stringbuilder.Append(Encoding.Unicode.GetString(bytes2));
                        }
                    }
                    else
                    {
                        stringbuilder.Append(str);
                    }
                }
                return stringbuilder.ToString();
            }
            catch
            {
                // Decoding failure also returns "9999", which matches no existing file, so 再生準備
                // removes that entry at the next load.
                return "9999";
            }
        }

        /// <summary>
        /// メッセージ再生
        /// </summary>
        private void メッセージ再生(object? sender, ChannelMessageEventArgs e)
        {
            // 終了中は何もしない
            if (終了中)
            {
                // Runs on the sequencer's callback. Once closing has begun, nothing more is
                // forwarded.
                return;
            }

            // Every remaining message goes to the device. It also goes to a keyboard when its
            // channel maps to a valid track that has a keyboard and that track's volume is above
            // 0, so keys of a silenced track stay dark.
            try
            {
                // 音量/楽器変更中の場合、この再生処理は実行しない
                if (音量変更あり)
                {
                    // With user volumes active, the file's controller-7 messages are dropped, so
                    // the override is not replaced mid-song; other controllers still pass.
                    if (e.Message.Command == ChannelCommand.Controller)
                    {
                        if (e.Message.Data1 == 7)
                        {
                            return;
                        }
                    }
                }
                if (楽器変更あり)
                {
                    // With user instruments active, every ProgramChange from the file is dropped.
                    if (e.Message.Command == ChannelCommand.ProgramChange)
                    {
                        return;
                    }
                }

                //MIDIメッセージの送信（シーケンスの再生）
                デバイス.Send(e.Message);

                //メッセージに対応するチャンネルが有効トラックか調べ、
                //対応する鍵盤に送信する
                if (チャンネル有効トラック辞書.TryGetValue(e.Message.MidiChannel, out int ch)
                    && ch < ピアノlist.Count)
                {
                    //対応するチャンネルトラックが調べられて
                    if (チャンネルトラック辞書.TryGetValue(e.Message.MidiChannel, out int tr)
                        && 0 <= tr && tr < 音量楽器情報list.Length)
                    {
                        //そのトラック音量が正であるならば、
                        if (0 < 音量楽器情報list[tr].音量)
                        {
                            //そのチャンネルの鍵盤に送信
                            ピアノlist[ch].Send(e.Message);
                        }
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// シーケンサ停止
        /// </summary>
        private void 停止(object? sender, StoppedEventArgs e)
        {
            // The messages handed over on stop are sent to the device and to each mapped keyboard,
            // so notes still sounding are stopped and lit keys are cleared.
            try
            {
                //デバイスに停止メッセージの送信
                foreach (var message in e.Messages)
                {
                    // 停止メッセージをデバイスに送信
                    デバイス.Send(message);

                    // 有効トラックか調べ、対応する鍵盤に送信する
                    if (チャンネル有効トラック辞書.TryGetValue(message.MidiChannel, out int ch)
                            && ch < ピアノlist.Count)
                    {
                        // 対応する鍵盤に送信
                        ピアノlist[ch].Send(message);
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// ピアノKeyDown
        /// </summary>
        /// <param name="sender">鍵盤</param>
        /// <param name="e">ピアノキーイベント</param>
        private void ピアノ_PianoKeyDown(object? sender, PianoKeyEventArgs e)
        {
            // Before playing a note from the keyboard, the track's stored volume and instrument
            // are sent. The note then sounds with the row's settings even if the sequence has
            // since changed that channel.
            try
            {
                //対応するチャンネルの復元処理
                int i = (int)((PianoControl?)sender!).Tag;
                // Only tracks with a known channel respond; the note is sent at velocity 127.
                if (0 <= 音量楽器情報list[i].チャンネル)
                {
                    //音量コントロールチェンジ
                    デバイス.Send(new ChannelMessage(ChannelCommand.Controller, 音量楽器情報list[i].チャンネル, 7, 音量楽器情報list[i].音量));
                    //楽器
                    デバイス.Send(new ChannelMessage(ChannelCommand.ProgramChange, 音量楽器情報list[i].チャンネル, 音量楽器情報list[i].楽器));

                    //対応するチャンネルに送信
                    デバイス.Send(new ChannelMessage(ChannelCommand.NoteOn, 音量楽器情報list[i].チャンネル, e.NoteID, 127));
                }
            }
            catch { }
        }

        /// <summary>
        /// ピアノKeyUp
        /// </summary>
        /// <param name="sender">鍵盤</param>
        /// <param name="e">ピアノキーイベント</param>
        private void ピアノ_PianoKeyUp(object? sender, PianoKeyEventArgs e)
        {
            // Sends the matching NoteOff on the track's channel, looked up through the keyboard's
            // Tag.
            try
            {
                if (0 <= 音量楽器情報list[(int)((PianoControl?)sender!).Tag].チャンネル)
                {
                    //対応するチャンネルに送信
                    デバイス.Send(new ChannelMessage(ChannelCommand.NoteOff, 音量楽器情報list[(int)((PianoControl?)sender!).Tag].チャンネル, e.NoteID, 0));
                }
            }
            catch { }
        }

        /// <summary>
        /// パイプサーバー起動
        /// </summary>
        /// <param name="パイプ名">パイプ名</param>
        internal static void パイプサーバー起動(string パイプ名)
        {
            // Runs on a background task. Each pass creates a single-instance message-mode pipe,
            // waits for one client, reads strings until an empty one, then disposes the pipe and
            // loops while Program.起動中 is true.
            Task.Run(new Action(() =>
            {
                try
                {
                    while (Program.起動中)
                    {
                        // The access rule grants read and write to the well-known world SID, so
                        // clients running under other accounts can open the pipe.
                        PipeSecurity pipeSecurity = new();
                        pipeSecurity.AddAccessRule(new PipeAccessRule(
                            new System.Security.Principal.SecurityIdentifier(
                                System.Security.Principal.WellKnownSidType.WorldSid, null),
                                PipeAccessRights.ReadWrite, System.Security.AccessControl.AccessControlType.Allow));
                        using NamedPipeServerStream pipeServer = new NamedPipeServerStream(
                            パイプ名,
                            PipeDirection.InOut, 1,
                            PipeTransmissionMode.Message,
                            PipeOptions.None,
                            0, 0, pipeSecurity);
                        //クライアントの接続を待機
                        pipeServer.WaitForConnection();

                        // クライアントと接続されたパイプストリームを作る
                        パイプストリーム pipeStream = new(pipeServer);

                        // 要求を受信する
                        while (true)
                        {
                            // An empty string means the client closed its end (see ReadString) or
                            // sent nothing; the inner loop ends and a new pipe instance is
                            // created.
                            string 受信 = pipeStream.ReadString();
                            if (string.IsNullOrEmpty(受信) || Program.起動中 == false)
                            {
                                break;
                            }
                            // Arguments arrive joined by ";;;"; only a single argument ending in
                            // .mid or .midi, in any case, is acted on.
                            string[] args = 受信.Split(new[] { ";;;" }, StringSplitOptions.None);

                            if (form1 != null)
                            {
                                //初回起動の場合は引数がない場合があるので条件分岐
                                if (args.Length == 1)
                                {
                                    if (args[0].ToLower().EndsWith(".mid") || args[0].ToLower().EndsWith(".midi"))
                                    {
                                        // Marshals the load onto the UI thread, since the form's
                                        // controls may only be touched there.
                                        form1.Invoke(new Action<string>(form1.再生準備), args[0]);
                                    }
                                }
                            }
                        }
                    }
                }
                catch
                {
                }
            }));
        }

        /// <summary>
        /// パイプクライアント送信
        /// </summary>
        /// <param name="パイプ名">パイプ名</param>
        /// <param name="引数"></param>
        internal static Task パイプクライアント送信(string パイプ名, string[] 引数)
        {
            // Connects to the named pipe on the local machine, waits at most 500 ms, and sends all
            // arguments as one string. Any failure, including no server listening, is swallowed.
            Task task = Task.Run(new Action(() =>
            {
                try
                {
                    using NamedPipeClientStream pipeClient = new(
                        ".",
                        パイプ名,
                        PipeDirection.InOut,
                        PipeOptions.None,
                        System.Security.Principal.TokenImpersonationLevel.Impersonation);

                    // 0.5秒待っても接続しない場合は
                    // ここで接続処理を終了する
                    pipeClient.Connect(500);

                    //サーバーに接続している場合、パイプストリームのインスタンスを作り、
                    //データを送信する
                    if (pipeClient.IsConnected)
                    {
                        パイプストリーム pipeStream = new(pipeClient);

                        string outStr = "";
                        for (int i = 0; i < 引数.Length; i++)
                        {
                            outStr += 引数[i] + ";;;";
                        }
                        // Removes the trailing separator; for example, ["a.mid"] becomes
                        // "a.mid;;;" and then "a.mid".
                        outStr = outStr.Substring(0, outStr.Length - 3);
                        pipeStream.WriteString(outStr);
                    }
                }
                catch
                {
                }
                // The returned Task lets the caller wait for the send to finish.
                return;
            }));
            return task;
        }
        /// <summary>
        /// Set in Form1_Load; the pipe thread uses it to reach the window.
        /// </summary>
        private static Form1? form1 = null;
        #endregion

        #region パイプストリーム

        /// <summary>
        /// Frames strings as a 2-byte big-endian length followed by that many UTF-16LE bytes; the
        /// client and the server both use it.
        /// </summary>
        private class パイプストリーム
        {
            internal パイプストリーム(Stream ioStream)
            {
                this.ioStream = ioStream;
                // UnicodeEncoding with default settings is UTF-16LE without a byte order mark in
                // GetBytes.
                streamEncoding = new UnicodeEncoding();
            }

            internal string ReadString()
            {
                // Reads the big-endian length header. For "a.mid" (10 bytes) the header is 0x00
                // 0x0A. At end of stream ReadByte returns -1 for both bytes, giving -257, and the
                // method returns "".
                int len = ioStream.ReadByte() * 256;
                len += ioStream.ReadByte();
                if (0 < len)
                {
                    byte[] buffer = new byte[len];
                    // One Read call fills the buffer with the message body.
                    ioStream.Read(buffer, 0, len);

                    return streamEncoding.GetString(buffer);
                }
                else
                {
                    return "";
                }
            }

            internal int WriteString(string outString)
            {
                // An empty string writes nothing; the reader would see no frame.
                if (string.IsNullOrEmpty(outString))
                {
                    return 0;
                }
                byte[] outBuffer = streamEncoding.GetBytes(outString);
                int len = outBuffer.Length;
                // The 2-byte header can hold at most 65535, so longer encodings are cut to that
                // many bytes.
                if (len > UInt16.MaxValue)
                {
                    len = UInt16.MaxValue;
                }

                // High byte first, then low byte, matching the order ReadString expects.
                ioStream.WriteByte((byte)(len / 256));
                ioStream.WriteByte((byte)(len & 255));
                ioStream.Write(outBuffer, 0, len);
                ioStream.Flush();

                // Returns the full encoded length plus the 2 header bytes.
                return outBuffer.Length + 2;
            }
            private readonly Stream ioStream;
            private readonly UnicodeEncoding streamEncoding;
        }
        #endregion

        #region（Iniファイルの設定）

        #region パス

        /// <summary>Iniファイルのパス</summary>
        private static readonly string Iniファイルのパス = Environment.GetFolderPath(
        Environment.SpecialFolder.ApplicationData) + @"\AlpsCreate\midiplayer\midiplayer.ini";

        /// <summary>Inifファイルを保存するフォルダのパス</summary>
        private static readonly string Iniフォルダのパス = Environment.GetFolderPath(
        Environment.SpecialFolder.ApplicationData) + @"\AlpsCreate\midiplayer";

        /// <summary>
        /// ファイルストリーム
        ///｛Iniフォルダのパス}\midiplayer.ini
        /// </summary>
        private static FileStream? ファイル読込ストリーム;

        /// <summary>
        /// ストリームリーダ
        /// </summary>
        private static StreamReader? ストリームリーダ;

        /// <summary>
        /// ファイルストリーム
        /// {Iniフォルダのパス}\midiplayer.ini
        /// </summary>
        private static FileStream? ファイル書込ストリーム;

        /// <summary>
        /// ストリームライタ
        /// </summary>
        private static StreamWriter? ストリームライタ;
        #endregion

        #region メインformX
        /// <summary>
        /// メインformX
        /// </summary>
        private static int メインformX;
        #endregion

        #region メインformY
        /// <summary>
        /// メインformY
        /// </summary>
        private static int メインformY;
        #endregion

        #region メインformW
        /// <summary>
        /// メインformW
        /// </summary>
        private static int メインformW;
        #endregion

        #region メインformH
        /// <summary>
        /// メインformH
        /// </summary>
        private static int メインformH;
        #endregion

        #region 最前面表示
        /// <summary>
        /// 最前面表示
        /// </summary>
        internal static bool 最前面表示;
        #endregion

        #region ファイルのパス
        /// <summary>
        /// ファイルのパス
        /// </summary>
        internal static string? ファイルのパス;
        #endregion

        #region 暗号化キー
        /// <summary>
        /// 暗号化キー
        /// </summary>
        internal static int 暗号化キー;

        /// <summary>暗号化エンコーディング</summary>
        internal static Encoding ShiftJISエンコーディング = Encoding.GetEncoding("Shift_JIS");
        #endregion

        #endregion

        #region デザイナ自動生成
        private IContainer components;
        /// <summary>
        /// Guards Dispose so that the sequencer and the device are released only once, whether
        /// Dispose or the finalizer runs first.
        /// </summary>
        private bool 破棄済み = false;
        private Button 開くbutton;
        private Button 再生button;
        private Button 一時停止button;
        private HScrollBar シークbar;
        private System.Windows.Forms.Timer シークtimer;
        private Panel パネル;
        private TrackBar 平均音量bar;
        private Label トラック名label;
        private Label 楽器名label;
        private Label 音量label;
        private CheckBox 最前面表示checkBox;
        private Button 音量初期化button;
        private Button 楽器初期化button;

        /// <summary>
        /// 使用されているリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージド リソースを破棄する場合は true を指定し、その他の場合は false を指定します。</param>
        protected override void Dispose(bool disposing)
        {
            if (!破棄済み)
            {
                if (disposing)
                {
                    // Components are disposed only on an explicit Dispose, not from the finalizer.
                    components?.Dispose();
                }
                // Disposes the sequencer and the output device whether Dispose or the finalizer
                // made the call, then nulls the device.
                シーケンサ?.Dispose();
                デバイス?.Dispose();
                デバイス = null;

                破棄済み = true;
            }
            base.Dispose(disposing);
        }
        ~Form1()
        {
            // The finalizer passes false, so only the sequencer and the device are released on
            // that path.
            Dispose(false);
        }

        #region Windows フォーム デザイナーで生成されたコード

        /// <summary>
        /// デザイナー サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディターで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.開くbutton = new System.Windows.Forms.Button();
            this.再生button = new System.Windows.Forms.Button();
            this.一時停止button = new System.Windows.Forms.Button();
            this.シークbar = new System.Windows.Forms.HScrollBar();
            this.シークtimer = new System.Windows.Forms.Timer(this.components);
            this.パネル = new System.Windows.Forms.Panel();
            this.音量label = new System.Windows.Forms.Label();
            this.楽器名label = new System.Windows.Forms.Label();
            this.トラック名label = new System.Windows.Forms.Label();
            this.音量初期化button = new System.Windows.Forms.Button();
            this.楽器初期化button = new System.Windows.Forms.Button();
            this.平均音量bar = new System.Windows.Forms.TrackBar();
            this.最前面表示checkBox = new System.Windows.Forms.CheckBox();
            this.パネル.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.平均音量bar)).BeginInit();
            this.SuspendLayout();
            // 
            // 開くbutton
            // 
            this.開くbutton.Location = new System.Drawing.Point(12, 27);
            this.開くbutton.Name = "開くbutton";
            this.開くbutton.Size = new System.Drawing.Size(67, 36);
            this.開くbutton.TabIndex = 0;
            this.開くbutton.Text = "開く";
            this.開くbutton.UseVisualStyleBackColor = true;
            this.開くbutton.Click += new System.EventHandler(this.開くbutton_Click);
            // 
            // 再生button
            // 
            this.再生button.Enabled = false;
            this.再生button.Location = new System.Drawing.Point(106, 27);
            this.再生button.Name = "再生button";
            this.再生button.Size = new System.Drawing.Size(67, 36);
            this.再生button.TabIndex = 1;
            this.再生button.Text = "再生";
            this.再生button.UseVisualStyleBackColor = true;
            this.再生button.Click += new System.EventHandler(this.再生button_Click);
            // 
            // 一時停止button
            // 
            this.一時停止button.Enabled = false;
            this.一時停止button.Location = new System.Drawing.Point(179, 27);
            this.一時停止button.Name = "一時停止button";
            this.一時停止button.Size = new System.Drawing.Size(67, 36);
            this.一時停止button.TabIndex = 2;
            this.一時停止button.Text = "一時停止";
            this.一時停止button.UseVisualStyleBackColor = true;
            this.一時停止button.Click += new System.EventHandler(this.一時停止button_Click);
            // 
            // シークbar
            // 
            this.シークbar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.シークbar.Enabled = false;
            this.シークbar.Location = new System.Drawing.Point(417, 27);
            this.シークbar.Name = "シークbar";
            this.シークbar.Size = new System.Drawing.Size(680, 36);
            this.シークbar.TabIndex = 5;
            this.シークbar.Scroll += new System.Windows.Forms.ScrollEventHandler(this.シークbar_Scroll);
            this.シークbar.ValueChanged += new System.EventHandler(this.シークbar_ValueChanged);
            // 
            // シークtimer
            // 
            this.シークtimer.Interval = 1000;
            this.シークtimer.Tick += new System.EventHandler(this.シークtimer_Tick);
            // 
            // パネル
            // 
            this.パネル.AutoScroll = true;
            this.パネル.BackColor = System.Drawing.SystemColors.Control;
            this.パネル.Controls.Add(this.音量label);
            this.パネル.Controls.Add(this.楽器名label);
            this.パネル.Controls.Add(this.トラック名label);
            this.パネル.Controls.Add(this.音量初期化button);
            this.パネル.Controls.Add(this.楽器初期化button);
            this.パネル.Controls.Add(this.平均音量bar);
            this.パネル.Location = new System.Drawing.Point(12, 69);
            this.パネル.Name = "パネル";
            this.パネル.Size = new System.Drawing.Size(1085, 456);
            this.パネル.TabIndex = 7;
            // 
            // 音量label
            // 
            this.音量label.AutoSize = true;
            this.音量label.Location = new System.Drawing.Point(447, 9);
            this.音量label.Name = "音量label";
            this.音量label.Size = new System.Drawing.Size(31, 15);
            this.音量label.TabIndex = 6;
            this.音量label.Tag = "-1";
            this.音量label.Text = "音量";
            // 
            // 楽器名label
            // 
            this.楽器名label.AutoSize = true;
            this.楽器名label.Location = new System.Drawing.Point(229, 9);
            this.楽器名label.Name = "楽器名label";
            this.楽器名label.Size = new System.Drawing.Size(43, 15);
            this.楽器名label.TabIndex = 6;
            this.楽器名label.Tag = "-1";
            this.楽器名label.Text = "楽器名";
            // 
            // トラック名label
            // 
            this.トラック名label.AutoSize = true;
            this.トラック名label.Location = new System.Drawing.Point(14, 22);
            this.トラック名label.Name = "トラック名label";
            this.トラック名label.Size = new System.Drawing.Size(52, 15);
            this.トラック名label.TabIndex = 6;
            this.トラック名label.Tag = "-1";
            this.トラック名label.Text = "トラック名";
            // 
            // 音量初期化button
            // 
            this.音量初期化button.Enabled = false;
            this.音量初期化button.Location = new System.Drawing.Point(436, 24);
            this.音量初期化button.Name = "音量初期化button";
            this.音量初期化button.Size = new System.Drawing.Size(51, 29);
            this.音量初期化button.TabIndex = 2;
            this.音量初期化button.Text = "初期化";
            this.音量初期化button.UseVisualStyleBackColor = true;
            this.音量初期化button.Click += new System.EventHandler(this.音量初期化button_Click);
            // 
            // 楽器初期化button
            // 
            this.楽器初期化button.Enabled = false;
            this.楽器初期化button.Location = new System.Drawing.Point(225, 24);
            this.楽器初期化button.Name = "楽器初期化button";
            this.楽器初期化button.Size = new System.Drawing.Size(51, 29);
            this.楽器初期化button.TabIndex = 2;
            this.楽器初期化button.Text = "初期化";
            this.楽器初期化button.UseVisualStyleBackColor = true;
            this.楽器初期化button.Click += new System.EventHandler(this.楽器初期化button_Click);
            // 
            // 平均音量bar
            // 
            this.平均音量bar.BackColor = System.Drawing.SystemColors.Control;
            this.平均音量bar.Location = new System.Drawing.Point(487, 20);
            this.平均音量bar.Maximum = 127;
            this.平均音量bar.Name = "平均音量bar";
            this.平均音量bar.Size = new System.Drawing.Size(172, 45);
            this.平均音量bar.TabIndex = 5;
            this.平均音量bar.Tag = "-1";
            this.平均音量bar.Visible = false;
            this.平均音量bar.ValueChanged += new System.EventHandler(this.平均音量bar_ValueChanged);
            // 
            // 最前面表示checkBox
            // 
            this.最前面表示checkBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.最前面表示checkBox.AutoSize = true;
            this.最前面表示checkBox.Location = new System.Drawing.Point(1011, 8);
            this.最前面表示checkBox.Name = "最前面表示checkBox";
            this.最前面表示checkBox.Size = new System.Drawing.Size(86, 19);
            this.最前面表示checkBox.TabIndex = 8;
            this.最前面表示checkBox.Text = "最前面表示";
            this.最前面表示checkBox.UseVisualStyleBackColor = true;
            this.最前面表示checkBox.CheckedChanged += new System.EventHandler(this.最前面表示checkBox_CheckedChanged);
            // 
            // Form1
            // 
            this.AllowDrop = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1109, 539);
            this.Controls.Add(this.最前面表示checkBox);
            this.Controls.Add(this.パネル);
            this.Controls.Add(this.シークbar);
            this.Controls.Add(this.一時停止button);
            this.Controls.Add(this.再生button);
            this.Controls.Add(this.開くbutton);
            this.MaximizeBox = false;
            this.MinimumSize = new System.Drawing.Size(1125, 260);
            this.Name = "Form1";
            this.Text = "Form1";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form1_FormClosing);
            this.Load += new System.EventHandler(this.Form1_Load);
            this.SizeChanged += new System.EventHandler(this.Form1_SizeChanged);
            this.DragDrop += new System.Windows.Forms.DragEventHandler(this.Form1_DragDrop);
            this.DragEnter += new System.Windows.Forms.DragEventHandler(this.Form1_DragEnter);
            this.パネル.ResumeLayout(false);
            this.パネル.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.平均音量bar)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        #endregion
    }
}
