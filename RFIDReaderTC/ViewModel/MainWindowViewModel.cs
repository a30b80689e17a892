/*
 * Drives a fixed RFID reader from a WPF window. It connects to the reader, applies per-antenna
 * read powers from the app settings, and starts inventory either from buttons or when a 300 ms
 * poll sees a low level on reader input 1. Tag batches raised by the reader are buffered in
 * tagList and drained by a second timer into two collections, box codes and goods codes, merged by
 * code on the UI thread. When a read ends, the counts go to the LED screen, the codes go as XML to
 * the dispatch web service, and the reply is appended to a rich-text log. lockObj guards the tag
 * buffer and the processing flag, and TimerLock serialises the sensor polls.
 */
using CommonClassLib;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using dbo = GARVOZA.DBUtility.DbHelperSQL;
using HandyControl.Controls;
using ModuleTech.Gen2;
using Newtonsoft.Json;
using RFIDReaderTC.Model;
using RFIDReaderTC.ServiceReference1;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Configuration;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Timer = System.Timers.Timer;

namespace RFIDReaderTC.ViewModel
{
    public partial class MainWindowViewModel : ObservableObject
    {
        /// <summary>
        /// The live reader connection. OpenReader disconnects and replaces it on every call, and it
        /// stays null when creating the connection throws.
        /// </summary>
        public ModuleTech.Reader rdr = null;
        /// <summary>
        /// Sensor-polling timer. It is created once, on the first successful connection from either
        /// the constructor or ButtonConnect, and is stopped for the length of each automatic read
        /// window.
        /// </summary>
        private Timer timer;


        /// <summary>
        /// 主菜单折叠
        /// </summary>
        [ObservableProperty]
        private bool menuView;

        /// <summary>
        /// 调度服务监听状态
        /// </summary>
        [ObservableProperty]
        private bool dispatchState;

        /// <summary>
        /// 读取器连接状态
        /// </summary>
        [ObservableProperty]
        private bool readerState;

        /// <summary>
        /// 读取器开启状态
        /// </summary>
        [ObservableProperty]
        private bool readIsOpen;

        /// <summary>
        /// 人工操作状态
        /// </summary>
        [ObservableProperty]
        private bool readerPerson;

        /// <summary>
        /// 富文本控件
        /// </summary>
        [ObservableProperty]
        private FlowDocument richText = new FlowDocument();

        /// <summary>
        /// 箱条码集合
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<TagInfo> tagInfos = new ObservableCollection<TagInfo>();
        /// <summary>
        /// 表条码集合
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<TagInfo> goodsTagInfos = new ObservableCollection<TagInfo>();
        /// <summary>
        /// 箱条码计数
        /// </summary>
        public string LbTagsCount => "读取数量: " + TagInfos.Count.ToString();
        /// <summary>
        /// 表条码计数
        /// </summary>
        public string LbGoodsTagsCount => "读取数量: " + GoodsTagInfos.Count.ToString();
        /// <summary>
        /// 天线1功率
        /// </summary>
        [ObservableProperty]
        private string antenna1 = GetSetting("Antenna1");
        /// <summary>
        /// 天线2功率
        /// </summary>
        [ObservableProperty]
        private string antenna2 = GetSetting("Antenna2");
        /// <summary>
        /// 天线3功率
        /// </summary>
        [ObservableProperty]
        private string antenna3 = GetSetting("Antenna3");
        /// <summary>
        /// 天线4功率
        /// </summary>
        [ObservableProperty]
        private string antenna4 = GetSetting("Antenna4");
        /// <summary>
        /// 天线5功率
        /// </summary>
        [ObservableProperty]
        private string antenna5 = GetSetting("Antenna5");
        /// <summary>
        /// 天线6功率
        /// </summary>
        [ObservableProperty]
        private string antenna6 = GetSetting("Antenna6");
        /// <summary>
        /// 天线7功率
        /// </summary>
        [ObservableProperty]
        private string antenna7 = GetSetting("Antenna7");
        /// <summary>
        /// 天线8功率
        /// </summary>
        [ObservableProperty]
        private string antenna8 = GetSetting("Antenna8");
        /// <summary>
        /// 读取器IP
        /// </summary>
        [ObservableProperty]
        private string readUrl = GetSetting("ReadUrl");
        /// <summary>
        /// 上传用WMS接口地址
        /// </summary>
        [ObservableProperty]
        private string uploadPath = GetSetting("UploadPath");
        /// <summary>
        /// 调度用WMS接口地址
        /// </summary>
        [ObservableProperty]
        private string dispatchPath = GetSetting("DispatchPath");
        /// <summary>
        /// LED配置地址
        /// </summary>
        [ObservableProperty]
        private string lEDPath = GetSetting("LEDPath");
        /// <summary>
        /// 只允许输入数字
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Any exception raised by the checks is swallowed, and e.Handled keeps whatever value
            // it had been given so far.
            try
            {
                // Input holding any character that is not a digit is refused, so typed or pasted
                // text such as "1a" is blocked as a whole.
                e.Handled = new Regex("[^0-9]+").IsMatch(e.Text);
                if (!e.Handled)
                {
                    // Builds the text as it would read after the input replaces the current
                    // selection, so the range check sees the final value.
                    System.Windows.Controls.TextBox? tb = sender as System.Windows.Controls.TextBox;
                    string str = tb.Text;
                    int selectionStart = tb.SelectionStart;
                    int selectionLength = tb.SelectionLength;
                    // For example, with "330" in the box and the caret at the end, typing "0"
                    // gives "3300", which is accepted. Typing another "0" gives "33000", which is
                    // then refused.
                    string strAfterInput = str.Remove(selectionStart, selectionLength).Insert(selectionStart, e.Text);
                    // Only a string that parses as an int goes through the range check.
                    if (int.TryParse(strAfterInput, out int value))
                    {
                        // The upper bound matches the 3300 that GetReadPower falls back to for
                        // antennas that have no setting.
                        if (value < 0 || value > 3300)
                        {
                            e.Handled = true;
                        }
                    }
                }
            }
            catch (Exception)
            {

            }
        }





        /// <summary>
        /// 保存配置按钮
        /// </summary>
        [RelayCommand]
        private void ButtonSave()
        {
            // Each field is written back under the key it was loaded from, so GetSetting returns
            // the edited values after the restart.
            try
            {
                // A throw from any SetSetting skips the remaining keys and the restart, and the
                // operator is told the save failed.
                SetSetting("Antenna1", Antenna1);
                SetSetting("Antenna2", Antenna2);
                SetSetting("Antenna3", Antenna3);
                SetSetting("Antenna4", Antenna4);
                SetSetting("Antenna5", Antenna5);
                SetSetting("Antenna6", Antenna6);
                SetSetting("Antenna7", Antenna7);
                SetSetting("Antenna8", Antenna8);
                SetSetting("ReadUrl", ReadUrl);
                SetSetting("UploadPath", UploadPath);
                SetSetting("DispatchPath", DispatchPath);
                SetSetting("LEDPath", LEDPath);

                // The field initialisers read the settings only when the view model is built, so
                // the restart is what makes the UI and the next OpenReader use the new values.
                App.Restart();
            }
            catch (Exception ex)
            {
                // The message carries the exception text, for example the NullReferenceException
                // that SetSetting throws when a key is missing from the config file.
                HandyControl.Controls.MessageBox.Show("保存配置失败：" + ex.Message, "错误", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// 开始读取按钮
        /// </summary>
        [RelayCommand]
        private void ButtonReadOpen()
        {
            // Both collections are cleared first so that the counts and the later upload cover
            // only this read. The CollectionChanged handler refreshes the count labels.
            TagInfos.Clear();
            GoodsTagInfos.Clear();
            try
            {
                // If the reader is not connected or starting fails, the exception is swallowed and
                // ReadIsOpen stays false.
                rdr.StartReading();
                ReadIsOpen = true;
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// 停止读取按钮
        /// </summary>
        [RelayCommand]
        private void ButtonReadClose()
        {
            rdr.StopReading();
            ReadIsOpen = false;
            // After a manual stop, the operator decides whether anything is sent to the LED screen
            // and the service.
            MessageBoxResult result=HandyControl.Controls.MessageBox.Show("是否需要进行数据上传？", "确认", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result == MessageBoxResult.Yes)
            {
                // 刷新LED屏显示数量
                string sResult = string.Empty;
                // Pushes the current counts to the LED screen at LEDPath. The sResult output is
                // not examined.
                LEDHelper.refreshScanScreen(TagInfos.Count.ToString(), GoodsTagInfos.Count.ToString(), LEDPath, out sResult);

                // submitData returns at its first await, so the log entry with an empty result
                // below is written before the entry that holds the service reply.
                submitData();
                TxtAdd("");
            }
        }

        /// <summary>
        /// 切换菜单按钮
        /// </summary>
        [RelayCommand]
        private void ButtonMenuView()
        {
            // Flips MenuView, which the view binds to fold or unfold the main menu.
            if (MenuView)
            {
                MenuView = false;
            }
            else
            {
                MenuView = true;
            }
        }

        /// <summary>
        /// Appends a log entry with fixed result text "11111" and a snapshot of both current
        /// collections.
        /// </summary>
        [RelayCommand]
        private void ButtonAdd()
        {
            try
            {
                TxtAdd("11111");
            }
            catch (Exception)
            {

            }
        }

        [RelayCommand]
        private void ButtonConnect()
        {
            try
            {
                // OpenReader disconnects any existing reader first, so this also works as a
                // reconnect.
                ReaderState = OpenReader();
                // A first connection that failed left no sensor polling, so it starts here.
                if (ReaderState && timer == null)
                {
                    timer = new Timer(300);
                    timer.Elapsed += Timer_Elapsed;
                    timer.Start();
                }
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// web接口赋值
        /// </summary>
        public ServiceReference1.RGDWCSServiceClient _I_RFID;
        /// <summary>
        /// The owning window. TxtAdd uses it to scroll its Mesg control after each entry.
        /// </summary>
        private MainWindow main;
        /// <summary>
        /// The reader connection and the service setup run on thread-pool tasks, so the constructor
        /// returns at once and their results arrive later through ReaderState and DispatchState.
        /// The handlers are attached to the backing fields, which are the same objects the TagInfos
        /// and GoodsTagInfos properties return.
        /// </summary>
        public MainWindowViewModel(MainWindow mainWindow)
        {
            ReaderPerson = true;
            ReadIsOpen = false;
            main = mainWindow;
            // 订阅集合变化事件
            tagInfos.CollectionChanged += TagInfos_CollectionChanged;
            // Both collections share one handler, which raises the change for both count labels.
            goodsTagInfos.CollectionChanged += TagInfos_CollectionChanged;  // 订阅集合变化事件
                                                                            // 打开读取器
            Task.Run(() =>
            {
                ReaderState = OpenReader();
                if (ReaderState)
                {
                    // The sensor input is polled every 300 ms once the reader has connected. If
                    // the connection fails, polling starts when ButtonConnect later succeeds.
                    timer = new Timer(300);  // Set the interval to 300 ms
                    timer.Elapsed += Timer_Elapsed;  // Subscribing to the Elapsed event
                    timer.Start();
                }

            });
            // WEB接口服务初始化
            Task.Run(() =>
            {
                // The client must exist before WebServerInit runs, because that method calls it.
                _I_RFID = new ServiceReference1.RGDWCSServiceClient();
                // WebServerInit is async void, so this task goes on to the LED reset without
                // waiting for the service reply.
                WebServerInit();
                CommonClassLib.ListenDll.LV_InitDllEx(0);
                // 清除LED屏
                string sResult = string.Empty;
                // Resets both counts on the LED screen to zero at startup.
                LEDHelper.refreshScanScreen("0", "0", LEDPath, out sResult);
            });
            // timer_Read is created disarmed (infinite due time), and only StartProcessing arms
            // it.
            timer_Read = new System.Threading.Timer(ProcessTags, null, Timeout.Infinite, 300);
        }

        /// <summary>
        /// 初始化WebServer
        /// </summary>
        public async void WebServerInit()
        {
            try
            {
                // Sends device ID "12002", the same ID that submitData puts in BindingDeviceID.
                // DispatchState becomes true only if this call completes without throwing.
                await _I_RFID.RFIDReadyToReadAsync("12002");
                DispatchState = true;
            }
            catch (Exception)
            {
                DispatchState = false;
            }
        }



        /// <summary>
        /// 追加上传记录到富文本
        /// </summary>
        /// <param name="txt"></param>
        public void TxtAdd(string txt)
        {
            // Each call builds one paragraph: a bold timestamp, the box codes, the goods codes and
            // the given result text. Every code section holds its whole collection serialised as
            // one JSON array. It is called from button commands and from submitData, which runs on
            // the UI thread here, so the FlowDocument and the collections are touched only there.
            Paragraph flowFirstPara = new Paragraph();

            // 标粗
            Run timeRun = new Run("上传时间：" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            timeRun.Foreground = Brushes.Black;
            timeRun.FontWeight = FontWeights.Bold;
            flowFirstPara.Inlines.Add(timeRun);

            flowFirstPara.Inlines.Add(new LineBreak());
            flowFirstPara.Inlines.Add(new LineBreak());



            Run boxHeader = new Run("-----------箱条码-----------");
            boxHeader.FontWeight = FontWeights.Bold;
            flowFirstPara.Inlines.Add(boxHeader);

            flowFirstPara.Inlines.Add(new LineBreak());
            // The serialised collection shows the state at the moment of logging, not the state at
            // the time of upload.
            Run boxTagsRun = new Run(JsonConvert.SerializeObject(TagInfos));
            flowFirstPara.Inlines.Add(new LineBreak());
            flowFirstPara.Inlines.Add(boxTagsRun);
            flowFirstPara.Inlines.Add(new LineBreak());
            flowFirstPara.Inlines.Add(new LineBreak());

            Run goodsHeader = new Run("-----------表条码-----------");
            goodsHeader.FontWeight = FontWeights.Bold;
            flowFirstPara.Inlines.Add(goodsHeader);

            flowFirstPara.Inlines.Add(new LineBreak());
            flowFirstPara.Inlines.Add(new LineBreak());
            Run goodsTagsRun = new Run(JsonConvert.SerializeObject(GoodsTagInfos));
            flowFirstPara.Inlines.Add(goodsTagsRun);
            flowFirstPara.Inlines.Add(new LineBreak());


            Run resultHeader = new Run("-----------上传结果-----------");
            resultHeader.FontWeight = FontWeights.Bold;
            flowFirstPara.Inlines.Add(new LineBreak());
            flowFirstPara.Inlines.Add(resultHeader);


            Run resultRun = new Run(txt);
            flowFirstPara.Inlines.Add(new LineBreak());
            flowFirstPara.Inlines.Add(new LineBreak());
            flowFirstPara.Inlines.Add(resultRun);
            flowFirstPara.Inlines.Add(new LineBreak());

            // Entries are only ever appended; nothing removes older paragraphs.
            RichText.Blocks.Add(flowFirstPara);

            // Scrolls the log control so the newest entry is visible.
            main.Mesg.ScrollToEnd();
        }



        /// <summary>
        /// Guards tagList and isProcessing, which are shared by the reader's event thread, the
        /// timer_Read callbacks and StartProcessing and StopProcessing.
        /// </summary>
        private readonly object lockObj = new object();
        /// <summary>
        /// While isProcessing is true, this timer drains tagList every 300 ms through ProcessTags.
        /// </summary>
        private readonly System.Threading.Timer timer_Read;
        /// <summary>
        /// True exactly while timer_Read is armed, because it is changed only together with the
        /// timer under lockObj.
        /// </summary>
        private bool isProcessing = false;

        /// <summary>
        /// The check and the set happen under the lock, so two event threads calling at once arm
        /// the timer only once. A due time of 0 runs ProcessTags immediately.
        /// </summary>
        private void StartProcessing()
        {
            lock (lockObj)
            {
                if (!isProcessing)
                {
                    isProcessing = true;
                    timer_Read.Change(0, 300); // 立即开始定时器并每300毫秒执行一次
                }
            }
        }
        /// <summary>
        /// An infinite due time disarms timer_Read, and its period is then ignored. The timer stays
        /// alive for the next StartProcessing.
        /// </summary>
        private void StopProcessing()
        {
            lock (lockObj)
            {
                if (isProcessing)
                {
                    isProcessing = false;
                    timer_Read.Change(Timeout.Infinite, 300); // 停止定时器
                }
            }
        }
        /// <summary>
        /// Buffer for raw tag reads. OnTagsRead appends to it and ProcessTags empties it.
        /// </summary>
        private List<ModuleTech.TagReadData> tagList = new List<ModuleTech.TagReadData>();
        private int number = 0;

        /// <summary>
        /// Takes a snapshot of the buffer under the lock and clears it, so the reader can keep
        /// appending while the batch is classified. Each tag is classified on its own thread-pool
        /// task, but every lookup and add runs through Dispatcher.Invoke on the UI thread, one at a
        /// time. A code seen twice in a batch is therefore merged rather than added twice.
        /// </summary>
        private async void ProcessTags(object state)
        {
            List<ModuleTech.TagReadData> temp_tags;

            lock (lockObj)
            {
                temp_tags = new List<ModuleTech.TagReadData>(tagList);
                tagList.Clear();
            }

            if (temp_tags.Count > 0)
            {

                // Each element of the array is a task wrapping one tag's classification and its
                // UI-thread update.
                Task[] tasks = temp_tags.Select(tag => Task.Run(() =>
                {
                    // The EPC text with its spaces removed is the key used for both the
                    // classification and the stored code.
                    string barcode = tag.EPCString.Replace(" ", "");
                    // A tag counts as a box tag if its EPC (spaces removed) contains twelve zeros
                    // in a row, or if it has at least 12 characters and its last 12 use at most
                    // two distinct characters.
                    // For example, "ABCDEF123456000000000000" matches on the zeros and is stored
                    // as "ABCDEF123456".
                    if (barcode.Contains("000000000000") || (barcode.Length >= 12 && barcode.Substring(barcode.Length - 12).Distinct().Count() <= 2)) // 箱
                    {
                        // Box codes keep only their first 12 characters. EPCs that differ only
                        // after that position count as the same box.
                        barcode = barcode.Substring(0, 12);

                        // 在UI线程更新集合
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            // 先查找是否已经存在Tag等于barcode的实例
                            TagInfo existingTagInfo = TagInfos.FirstOrDefault(t => t.Tag == barcode);
                            // A repeat read of a known code adds its ReadCount to that code's
                            // total instead of adding a second entry.
                            if (existingTagInfo != null)
                            {
                                // 如果已经存在，则增加计数
                                existingTagInfo.Count += tag.ReadCount;
                            }
                            else
                            {
                                // 如果不存在，则创建新实例并添加到TagInfos集合中
                                TagInfo newTagInfo = new TagInfo() { Tag = barcode, Count = tag.ReadCount };
                                // Adding raises CollectionChanged, which updates LbTagsCount.
                                TagInfos.Add(newTagInfo);
                            }

                        });
                    }
                    else if (barcode.Length >= 22) //表条码
                    {
                        // Reached only by tags that fail the box test. A goods code keeps its
                        // first 22 characters, and a tag shorter than 22 characters matches
                        // neither branch and is dropped.
                        barcode = barcode.Substring(0, 22);
                        // 在UI线程更新集合
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            TagInfo existingTagInfo = GoodsTagInfos.FirstOrDefault(t => t.Tag == barcode);
                            if (existingTagInfo != null)
                            {
                                // 如果已经存在，则增加计数
                                existingTagInfo.Count += tag.ReadCount;
                            }
                            else
                            {
                                // 如果不存在，则创建新实例并添加到GoodsTagInfos集合中
                                TagInfo newTagInfo = new TagInfo() { Tag = barcode, Count = tag.ReadCount };
                                GoodsTagInfos.Add(newTagInfo);
                            }

                        });
                    }
                })).ToArray();

                // Waits until every tag of the batch has been applied on the UI thread before
                // checking whether to stop.
                await Task.WhenAll(tasks);

            }
            
            // If no new reads arrived during this run, timer_Read is disarmed, and the next
            // OnTagsRead arms it again.
            if (tagList.Count == 0)
            {
                 StopProcessing();
            }
        }

        /// <summary>
        /// System.Timers.Timer can raise Elapsed on several thread-pool threads at once, so this
        /// lock lets only one poll check the input and start a read.
        /// </summary>
        private static readonly object TimerLock = new object();
        /// <summary>
        /// 触发事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            lock (TimerLock)
            {
                try
                {
                    // The sensor is checked only while no read is running, so a manual read holds
                    // off automatic triggering.
                    if (!ReadIsOpen)
                    {
                        // A false level on input 1 starts an automatic read.
                        bool state = rdr.GPIGet(1);
                        if (!state)
                        {
                            // Polling stops for the whole read window so the sensor cannot start a
                            // second read. It is restarted after the upload has been sent, or at
                            // once if starting the read throws.
                            timer.Stop();
                            // 消除数量显示
                            Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                TagInfos.Clear();
                                GoodsTagInfos.Clear();
                                // Reading starts on the UI thread together with clearing the
                                // collections, so no leftover tags from the previous read remain
                                // in the new counts.
                                rdr.StartReading();
                                ReadIsOpen = true;
                                ReaderPerson = false;

                            }));
                            // The read window is held open on a background task, so neither the UI
                            // thread nor TimerLock is blocked for its length.
                            Task.Run(() =>
                            {
                                // 查询仓库任务类型
                                object taskType = dbo.GetSingle("select F_TASK_TYPE from T_WareHouse");
                                string manualFlag = taskType?.ToString();
                                // The window lasts as long as the database query plus a fixed 5000
                                // ms. Reads arriving during it fill the collections through
                                // ProcessTags.
                                Thread.Sleep(5000);
                                // 在UI线程更新属性
                                Application.Current.Dispatcher.Invoke(new Action(() =>
                                {
                                    // 停止读取
                                    rdr.StopReading();
                                    ReadIsOpen = false;
                                    // Control returns to manual operation before the counts are
                                    // shown and the data is uploaded.
                                    ReaderPerson = true;
                                    // 刷新LED屏显示数量
                                    string sResult = string.Empty;
                                    LEDHelper.refreshScanScreen(TagInfos.Count.ToString(), GoodsTagInfos.Count.ToString(), LEDPath, out sResult);
                                    // 提交数据
                                    submitData();
                                    // submitData returns at its first await, so polling resumes
                                    // while the upload may still be in progress.
                                    timer.Start();
                                }));
                            });

                        }
                    }
                }
                catch (Exception)
                {
                    timer.Start();
                }
            }
           
        }

        /// <summary>
        /// 初始化读取器
        /// </summary>
        /// <returns></returns>
        private bool OpenReader()
        {
            // The old instance is dropped together with the event handlers attached to it. The new
            // instance gets fresh subscriptions further down.
            if (rdr != null) { rdr.Disconnect(); rdr = null; }
            // Power is configured for 16 ports, while the read plan below uses only ports 1 to 8.
            int antennaCount = 16;
            try
            {
                //create a connection to the module.
                rdr = ModuleTech.Reader.Create(ReadUrl, ModuleTech.Region.NA, antennaCount);
            }
            catch (Exception)
            {
                return false;
            }
            // Failures from here on throw instead of returning false. ButtonConnect swallows them,
            // and the constructor's task ends without setting ReaderState.
            ushort power_max = Convert.ToUInt16(rdr.ParamGet("RfPowerMax"));
            ModuleTech.AntPower[] anPower = new ModuleTech.AntPower[antennaCount];
            for (int i = 0; i < antennaCount; i++)
            {
                // Antenna IDs are 1-based. Index 0 becomes AntId 1 with the power from setting
                // "Antenna1", and index 8 becomes AntId 9 with the fallback of 3300.
                anPower[i].AntId = (byte)(i + 1);
                anPower[i].ReadPower = GetReadPower(i + 1);
                // Write power is always the reader's maximum, and only the read power comes from
                // the settings.
                anPower[i].WritePower = power_max;
            }
            rdr.ParamSet("AntPowerConf", anPower);
            int[] activeAntennaIds = new int[] { 1, 2, 3, 4, 5, 6, 7, 8 };
            // Inventory uses the GEN2 protocol on antennas 1 to 8 only.
            rdr.ParamSet("ReadPlan", new ModuleTech.SimpleReadPlan(ModuleTech.TagProtocol.GEN2, activeAntennaIds));
            ModuleTech.BackReadOption option = new ModuleTech.BackReadOption();
            ModuleTech.BackReadOption.FastReadTagMetaData meta = new ModuleTech.BackReadOption.FastReadTagMetaData();
            // Fast background reading reports the antenna ID as its only metadata.
            option.IsFastRead = true;
            meta.IsAntennaID = true;
            meta.IsReadCnt = false;
            meta.IsRSSI = false;
            meta.IsTimestamp = false;
            // New binary protocol and new meta parameters.
            meta.IsFrequency = false;
            meta.IsEmdData = false;
            meta.IsRFU = false;
            option.FastReadDutyRation = 0;
            option.FRTMetadata = meta;
            rdr.ParamSet("BackReadOption", option);
            // SetParams sets Gen2Session to S0. The last ParamSet in this method sets it to S1
            // afterwards.
            SetParams();
            rdr.ParamSet("Ex10FastModeParams", null);
            rdr.ReadException += OnReaderException;
            // Tag batches from this reader enter the processing pipeline here.
            rdr.TagsRead += OnTagsRead;
            rdr.ParamSet("Gen2Session", ModuleTech.Gen2.Session.S1);
            return true;
        }

        /// <summary>
        /// Needs rdr to be connected, because it is called from OpenReader right after the reader
        /// is configured.
        /// </summary>
        public void SetParams()
        {
            // Support other non-standard embedded operation, 
            // parameters 'AccessPassword' and 'Gen2Session' are 
            // configurations for inventory.
            rdr.ParamSet("EmbededCmdOfInventory", null);
            rdr.ParamSet("AccessPassword", (uint)0);
            rdr.ParamSet("Gen2Session", Session.S0);
        }

        /// <summary>
        /// 读取标签事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="tagsArgs"></param>
        private void OnTagsRead(object sender, ModuleTech.Reader.TagsReadEventArgs tagsArgs)
        {
            try
            {
                // Each event appends its batch to tagList, under the lock ProcessTags copies and
                // clears it with, so no earlier unprocessed batch is lost.
                lock (lockObj)
                {
                    tagList.AddRange(tagsArgs.Tags);
                }
                // isProcessing is read here without the lock. StartProcessing checks it again
                // under the lock, so a stale value costs only one extra lock.
                if (!isProcessing)
                {
                    StartProcessing();
                }        
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Reader errors are only written to the debug output, and no view model state such as
        /// ReaderState or ReadIsOpen changes.
        /// </summary>
        private void OnReaderException(object sender, ModuleTech.Reader.ReadExceptionEventArgs expArgs)
        {
            ModuleTech.Reader rd = (ModuleTech.Reader)sender;
            String msg = rd.Address + "--异常信息:" + expArgs.ReaderException.ToString();
            System.Diagnostics.Debug.WriteLine(msg);
        }

        /// <summary>
        /// Maps ports 1 to 8 to the settings "Antenna1" to "Antenna8", and any other port gets
        /// 3300. A setting of "2500" gives 2500, a missing key converts null to 0, and non-numeric
        /// text throws FormatException.
        /// </summary>
        public static ushort GetReadPower(int i)
        {
            ushort ReadPower = 3300;
            switch (i)
            {
                case 1: ReadPower = Convert.ToUInt16(GetSetting("Antenna1")); break;
                case 2: ReadPower = Convert.ToUInt16(GetSetting("Antenna2")); break;
                case 3: ReadPower = Convert.ToUInt16(GetSetting("Antenna3")); break;
                case 4: ReadPower = Convert.ToUInt16(GetSetting("Antenna4")); break;
                case 5: ReadPower = Convert.ToUInt16(GetSetting("Antenna5")); break;
                case 6: ReadPower = Convert.ToUInt16(GetSetting("Antenna6")); break;
                case 7: ReadPower = Convert.ToUInt16(GetSetting("Antenna7")); break;
                case 8: ReadPower = Convert.ToUInt16(GetSetting("Antenna8")); break;
                default: break;
            }
            return ReadPower;
        }
        /// <summary>
        /// Returns null when the key is not present in appSettings.
        /// </summary>
        public static string GetSetting(string key)
        {
            return ConfigurationManager.AppSettings[key];
        }

        /// <summary>
        /// Writes one key to the executable's config file. A key that is not already present makes
        /// Settings[key] null, and the assignment throws. RefreshSection makes later GetSetting
        /// calls in this process read the saved value.
        /// </summary>
        public static void SetSetting(string key, string value)
        {
            Configuration cfg = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            cfg.AppSettings.Settings[key].Value = value;
            cfg.Save(ConfigurationSaveMode.Modified);
            ConfigurationManager.RefreshSection("appSettings");
        }

        /// <summary>
        /// Builds the request by appending text. With one box "ABCDEF123456" and no goods, it sends
        /// BindingDeviceID 12002, one BoxCode element inside BoxRFID and an empty GoodsRFID, each
        /// element on its own line. Both callers run it on the UI thread, so the collections are
        /// read there.
        /// </summary>
        public async void submitData()
        {
            StringBuilder strXml = new StringBuilder();
            strXml.Append("<RFIDRequest>").Append("\n");
            // The device ID must match the one registered in WebServerInit.
            strXml.Append("<BindingDeviceID>").Append("12002").Append("</BindingDeviceID>").Append("\n");

            string goodsCode = "";
            string boxCode = "";

            strXml.Append("<BoxRFID>").Append("\n");
            // Box and goods elements are gathered in separate builders so they can be written in
            // order after both loops.
            StringBuilder strXmlBoxCode = new StringBuilder();
            StringBuilder strXmlGoodsCode = new StringBuilder();
            foreach (TagInfo item in TagInfos)
            {
                boxCode += item.Tag + ",";
                strXmlBoxCode.Append("<BoxCode>").Append(item.Tag).Append("</BoxCode>").Append("\n");
            }
            foreach (TagInfo item in GoodsTagInfos)
            {
                goodsCode += item.Tag + ",";
                strXmlGoodsCode.Append("<GoodsCode>").Append(item.Tag).Append("</GoodsCode>").Append("\n");
            }
            strXml.Append(strXmlBoxCode);
            strXml.Append("</BoxRFID>").Append("\n");

            strXml.Append("<GoodsRFID>").Append("\n");
            strXml.Append(strXmlGoodsCode);
            strXml.Append("</GoodsRFID>").Append("\n");
            strXml.Append("</RFIDRequest>").Append("\n");
            // The service reply text is written to the log as it is returned, through TxtAdd. A
            // failed call is written to the debug output instead.
            try
            {
                // The continuation resumes on the calling context, so TxtAdd runs on the UI
                // thread.
                String sResult = await _I_RFID.RFIDRequestWithReturnAsync(strXml.ToString());
                TxtAdd(sResult);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine("RFIDRequestWithReturn--异常信息:" + ex.ToString());
            }
        }
        /// <summary>
        /// Both count labels are computed properties with no backing field, so their change has to
        /// be raised by hand whenever either collection changes.
        /// </summary>
        private void TagInfos_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            this.OnPropertyChanged("LbTagsCount");
            this.OnPropertyChanged("LbGoodsTagsCount");
        }
    }

}
