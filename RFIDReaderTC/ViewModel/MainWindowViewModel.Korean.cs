/*
 * Main-window view model holding observable reader, network and antenna state for binding. Its
 * helpers log colored lines to a FlowDocument, copy antenna flags into reader parameters, map a
 * power level to a value, and store settings under HKCU\SOFTWARE\RFID. WebServerInit creates the
 * service client that submitData later uses, so it has to run first. submitData works on a
 * thread-pool task and sends each log line through the UI dispatcher to TxtAdd, since the
 * FlowDocument is a UI object.
 */
using CommonClassLib;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using RFIDReaderTC.Commons;
using RFIDReaderTC.Model;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.NetworkInformation;
using System.ServiceModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace RFIDReaderTC.ViewModel
{
    public partial class MainWindowViewModel : ObservableObject
    {
        // reader connect view load
        // 리더 연결화면 로드
        [ObservableProperty] private bool menuView;

        // data server network active state
        // 데이터 서버 네트워크 활성 상태
        [ObservableProperty] private bool dispatchState;

        // reader active state
        // 리더기 활성 상태
        [ObservableProperty] private bool readerState;

        // reader run state
        // 리더기 구동 상태
        [ObservableProperty] private bool readIsOpen;

        // reader person / production network active state
        // 리더기 담당자 / 생산 네트워크 활성 상태
        [ObservableProperty] private bool readerPerson;

        // reader runetext
        [ObservableProperty]
        private FlowDocument richText;

        // reader tag info
        [ObservableProperty]
        private ObservableCollection<TagInfo> tagInfos;

        // running count
        public string LbTagsCount => $"{TagInfos?.Sum(n => n.Count) ?? 0}개";
        /// <summary>
        /// Both counts sum Count across entries rather than counting entries: counts 3 and 2 give
        /// "5개", and a null collection gives "0개".
        /// </summary>
        public string LbGoodsTagsCount => $"{GoodsTagInfos?.Sum(n => n.Count) ?? 0}개";

        // reader goodstag info
        [ObservableProperty]
        private ObservableCollection<TagInfo> goodsTagInfos;

        // reader antenna setting checkbox
        [ObservableProperty]
        private string antenna1;

        [ObservableProperty]
        private string antenna2;

        [ObservableProperty]
        private string antenna3;

        [ObservableProperty]
        private string antenna4;

        [ObservableProperty]
        private string antenna5;

        [ObservableProperty]
        private string antenna6;

        [ObservableProperty]
        private string antenna7;

        [ObservableProperty]
        private string antenna8;

        // web setting status
        [ObservableProperty]
        private string readUrl;

        [ObservableProperty]
        private string uploadPath;

        [ObservableProperty]
        private string dispatchPath;

        [ObservableProperty]
        private string lEDPath;

        public ModuleTech.Reader rdr;

        /// <summary>
        /// Created by WebServerInit and used by submitData; if it is still null there, the call
        /// throws inside submitData's try and is logged as an upload error.
        /// </summary>
        public ServiceReference1.RGDWCSServiceClient _I_RFID;

        /// <summary>
        /// TextBox 숫자만 입력
        /// </summary>
        public void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // One non-digit character rejects the whole composed text, not just that character;
            // Char.IsDigit also accepts non-ASCII Unicode digits.
            foreach (char ch in e.Text)
            {
                if (!Char.IsDigit(ch))
                {
                    e.Handled = true;
                }
            }
        }

        public async void WebServerInit()
        {
            // The client is built on a thread-pool thread, and ReaderPerson is set from there to
            // record whether construction succeeded; only EndpointNotFoundException is caught.
            await Task.Run(() =>
            {
                try
                {
                    _I_RFID = new ServiceReference1.RGDWCSServiceClient();

                    ReaderPerson = true;
                }
                // EndpointNotFoundException "RFIDReaderTC.ServiceReference1.RGDWCSService" 엔드투어트입니다.== System.ServiceModel.EndpointNotFoundException
                catch (System.ServiceModel.EndpointNotFoundException e)
                {
                    ReaderPerson = false;
                }
            });
        }

        /// <summary>
        /// 텍스트 적용
        /// </summary>
        /// <param name="txt">Title|Time|Content</param>
        public void TxtAdd(string txt)
        {
            // txt needs at least two '|' separators or parts[2] throws; anything after a third '|'
            // is dropped, so content must not contain '|'.
            string[] parts = txt.Split('|');
            TxtColor tColor = new TxtColor();
            tColor.Title = new SolidColorBrush(Colors.Blue);
            tColor.Time = new SolidColorBrush(Colors.Black);
            tColor.Content = new SolidColorBrush(Colors.Black);

            TxtComponent tTxt = new TxtComponent();
            tTxt.Title = parts[0];
            tTxt.Time = parts[1];
            tTxt.Content = parts[2];

            Paragraph tParagraph = new Paragraph();
            // Title and time are added with no separator, and only the content gets a leading
            // space, so "SUCCESS|10:15:02.1234|done" shows as "SUCCESS10:15:02.1234 done".
            tParagraph.Inlines.Add(new Run(tTxt.Title) { Foreground = tColor.Title });
            tParagraph.Inlines.Add(new Run(tTxt.Time) { Foreground = tColor.Time });
            tParagraph.Inlines.Add(new Run(" " + tTxt.Content) { Foreground = tColor.Content });

            // RichText must already be set. Each call appends one paragraph, and because the
            // document is a UI object, callers on other threads go through the dispatcher, as
            // submitData does.
            RichText.Blocks.Add(tParagraph);
        }

        public void SetParams()
        {
            // Each antenna is enabled only when its string equals "true" ignoring case, and null
            // or any other text disables it; indexes 0 to 7 map to Antenna1 to Antenna8.
            ModuleTech.Param.Rf_WorkAntennas[0] = Antenna1?.ToLower() == "true";
            ModuleTech.Param.Rf_WorkAntennas[1] = Antenna2?.ToLower() == "true";
            ModuleTech.Param.Rf_WorkAntennas[2] = Antenna3?.ToLower() == "true";
            ModuleTech.Param.Rf_WorkAntennas[3] = Antenna4?.ToLower() == "true";
            ModuleTech.Param.Rf_WorkAntennas[4] = Antenna5?.ToLower() == "true";
            ModuleTech.Param.Rf_WorkAntennas[5] = Antenna6?.ToLower() == "true";
            ModuleTech.Param.Rf_WorkAntennas[6] = Antenna7?.ToLower() == "true";
            ModuleTech.Param.Rf_WorkAntennas[7] = Antenna8?.ToLower() == "true";
        }

        /// <summary>
        /// 알에프 파워 설정
        /// </summary>
        public static ushort GetReadPower(int i)
        {
            // For 1 to 26 the result is 58 + 8 × (i − 1), so 10 gives 130 and 26 gives 258; every
            // other input, including 0 and negatives, falls through to 26.
            if (i == 26) return 258;
            if (i == 25) return 250;
            if (i == 24) return 242;
            if (i == 23) return 234;
            if (i == 22) return 226;
            if (i == 21) return 218;
            if (i == 20) return 210;
            if (i == 19) return 202;
            if (i == 18) return 194;
            if (i == 17) return 186;
            if (i == 16) return 178;
            if (i == 15) return 170;
            if (i == 14) return 162;
            if (i == 13) return 154;
            if (i == 12) return 146;
            if (i == 11) return 138;
            if (i == 10) return 130;
            if (i == 9) return 122;
            if (i == 8) return 114;
            if (i == 7) return 106;
            if (i == 6) return 98;
            if (i == 5) return 90;
            if (i == 4) return 82;
            if (i == 3) return 74;
            if (i == 2) return 66;
            if (i == 1) return 58;
            return 26;
        }

        /// <summary>
        /// registry key값을 불러오는 함수
        /// </summary>
        public static string GetSetting(string key)
        {
            using var regKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("SOFTWARE\\RFID");

            // A missing key, a missing value and a stored empty string all yield "", so callers
            // cannot tell them apart; non-string values come back through ToString.
            if (regKey == null)
            {
                return "";
            }
            else
                return regKey.GetValue(key)?.ToString() ?? "";
        }

        /// <summary>
        /// registry key값을 설정하는 함수
        /// </summary>
        public static void SetSetting(string key, string value)
        {
            // The key is opened writable first and created only when absent; the value is always
            // written as a string.
            var regKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("SOFTWARE\\RFID", true);

            if (regKey == null)
            {
                regKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey("SOFTWARE\\RFID");
            }

            using (regKey)
            {
                regKey.SetValue(key, value);
            }
        }

        /// <summary>
        /// 태그 데이터 전송
        /// </summary>
        public async void submitData()
        {
            await Task.Run(async () =>
            {
                // An empty list means no reads yet, so nothing is sent.
                if (TagInfos.Count == 0)
                {
                    Application.Current.Dispatcher.Invoke(() => TxtAdd($"FAIL|{DateTime.Now.ToString("HH:mm:ss.ffff")}|태그 카운트 중 입니다."));
                    return;
                }

                // The upload proceeds only when the list holds exactly one more entry than
                // Inventory_MaxReadCount; with a maximum of 5, six entries are required, and any
                // other count logs a failure.
                if (TagInfos.Count != Convert.ToInt32(ModuleTech.Param.Inventory_MaxReadCount) + 1)
                {
                    Application.Current.Dispatcher.Invoke(() => TxtAdd($"FAIL|{DateTime.Now.ToString("HH:mm:ss.ffff")}|업로드에 실패하였습니다. 일정시간 후 다시 시도해주세요."));
                    return;
                }

                // Entries whose Tag is "Anne" are left out, so len can be lower than the entry
                // count checked above; six entries with one "Anne" send five tags.
                var list = TagInfos.Where(n => n.Tag != "Anne").Select(n => n.Tag).ToArray();

                // Tags are joined with CRLF and sent with their count as the second argument.
                string tags = string.Join("\r\n", list);

                int len = list.Length;

                try
                {
                    // The service result is logged as it comes back; any exception, including one
                    // from a null client, is caught and logged with its message instead of
                    // propagating.
                    var result = _I_RFID.RFID_Datatag_Check(tags, len);

                    Application.Current.Dispatcher.Invoke(() => TxtAdd($"SUCCESS|{DateTime.Now.ToString("HH:mm:ss.ffff")}|{result}"));
                }
                catch (Exception e)
                {
                    Application.Current.Dispatcher.Invoke(() => TxtAdd($"ERROR|{DateTime.Now.ToString("HH:mm:ss.ffff")}|업로드 에러: {e.Message}"));
                }
            });
        }
    }
}
