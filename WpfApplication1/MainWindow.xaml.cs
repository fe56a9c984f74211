using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using BELROVEL.RD07.Protocols;

namespace WpfApplication1
{
    /// <summary>
    /// MainWindow.xaml 的互動邏輯
    /// </summary>
    public partial class MainWindow : Window
    {
        private bool _IsRun = false;
        private TcpListener _TcpListener;
        private TcpClient _TcpClient;
        protected NetworkStream _NetStream;
        // Bytes read from the device that don't yet make a whole report.
        private List<byte> _Received = new List<byte>();

        public MainWindow()
        {
            InitializeComponent();
        }

        #region [ TCP ]

        private void btnListener_Click(object sender, RoutedEventArgs e)
        {
            if (this._IsRun) { return; }

            // A port that isn't a number, is out of range or is in use is told in the log, and the
            // listener stays stopped with _IsRun false.
            int port;
            try
            {
                port = Convert.ToInt32(txtPort.Text.Trim());

                _TcpListener = new TcpListener(new IPEndPoint(IPAddress.Any, port));
                _TcpListener.Start();
            }
            catch (Exception ex)
            {
                Print(ex.Message);
                return;
            }
           
            _IsRun = true;

            Print("Listener (" + port + ") was started");

            Task task = new Task(() =>
            {
                while (_IsRun)
                {
                    #region [ 探頭是否有連線進來 ]

                    // A device that closed or dropped its connection reads as readable with nothing
                    // to read: it is released, and a new connection is awaited below.
                    if (_TcpClient != null && _TcpClient.Client.Poll(0, SelectMode.SelectRead) && _TcpClient.Available == 0)
                    {
                        _TcpClient.Close();
                        _TcpClient = null;
                        _Received.Clear();
                    }

                    if (_TcpClient == null)
                    {
                        // 阻塞方法(blocking), 當 listen這個port有新的連線進來時,會把物件實體化
                        _TcpClient = _TcpListener.AcceptTcpClient();

                        Print("A new connected! remote:" + _TcpClient.Client.RemoteEndPoint.ToString());

                        _NetStream = _TcpClient.GetStream();
                        
                        // The device gets the current UTC time as "@UTC,yyyy-MM-dd HH:mm:ss#" as
                        // soon as it connects, before any packet is read.
                        byte[] response = Encoding.Default.GetBytes(string.Format("@UTC,{0}#", DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss")));
                        _NetStream.Write(response, 0, response.Length);
                    }

                    #endregion

                    #region [ TCP Data Receive ]

                    // Checked on every loop pass with no wait between passes, so the loop keeps
                    // polling while no data is buffered.
                    if (_TcpClient.Connected && _NetStream.DataAvailable)
                    {
                        // Available reports only the bytes already buffered, so a read may hold part
                        // of a report or more than one: they are gathered in _Received.
                        byte[] data = new byte[_TcpClient.Available];
                        _Received.AddRange(data.Take(_NetStream.Read(data, 0, data.Length)));
                    }

                    // One whole report a pass is cut from the bytes received; a report not yet
                    // complete waits for the next read.
                    int length = ReportLength(_Received);
                    if (length > 0)
                    {
                        byte[] data = _Received.GetRange(0, length).ToArray();
                        _Received.RemoveRange(0, length);

                        string strHex = BitConverter.ToString(data, 0, data.Length).Replace("-", "");
                        string strAscII = Encoding.ASCII.GetString(data, 0, data.Length).Trim((char)0x00);

                        Print("HEX:" + strHex + " ASCII:" + strAscII);

                        int intResult = Analysis(data);
                        if (intResult!=-1)
                        {
                            byte[] response = Encoding.Default.GetBytes(string.Format("@ACK,{0}#", intResult));
                            _NetStream.Write(response, 0, response.Length);
                        }
                    }

                    #endregion
                }
            });
            task.Start();
        }

        #endregion
       
        #region [ 方法區 ]

        private void Print(string msg)
        {
            msg = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss ffff") +"： "+ msg + "\r";
            // Print is called from the listener task, so the RichTextBox update is marshalled onto
            // the UI thread. Invoke blocks the loop until the update is done.
            rtbLog.Dispatcher.Invoke(new Action(() => {
                rtbLog.AppendText(msg);
                rtbLog.ScrollToEnd();
            }));
        }

        /// <summary>
        /// The length of the report that starts the received bytes, or 0 while it is incomplete.
        /// As Generic.Analysis reads it, a report is the 26-byte header, the LAC/CI, alarm and tag
        /// blocks, each a 2-byte big-endian length and its payload, then the 6-byte trailer.
        /// Bytes without "$$" at 4-5 are not a report and are handed on whole.
        /// </summary>
        private int ReportLength(List<byte> received)
        {
            if (received.Count < 6) { return 0; }
            if (received[4] != '$' || received[5] != '$') { return received.Count; }

            int length = 26;
            for (int block = 0; block < 3; block++)
            {
                if (received.Count < length + 2) { return 0; }
                length += received[length] * 256 + received[length + 1] + 2;
            }
            length += 6;
            return received.Count < length ? 0 : length;
        }

        public int Analysis(byte[] data)
        {
            int intSerial = -1;           
            string result = "Analysis error";
            
            try
            {
                // The "$$" header is expected at offsets 4–5. A buffer shorter than 6 bytes throws
                // here, the catch swallows it, and the method returns -1, so no ACK is sent.
                string strHead = Encoding.ASCII.GetString(data, 4, 2);
                if(strHead=="$$")
                {
                    Generic rd = new Generic().Analysis(data);
                    if (rd != null)
                    {
                        result  = "IMEI：" + rd.IMEI + " => Analysis Success";
                        result += JsonConvert.SerializeObject(rd);

                        // This serial is echoed back in "@ACK,{serial}#". Any return value other
                        // than -1 triggers that reply.
                        intSerial = Convert.ToInt32(rd.Serial);

                        if (rd.Tag11List != null && rd.Tag11List.Count() > 0)
                        {
                            result += "\r\nTag11List:\r\n";
                            for (int i = 0; i < rd.Tag11List.Count; i++)
                                result += $"{i+1}、SN:{rd.Tag11List[i].SN} => {JsonConvert.SerializeObject(rd.Tag11List[i])}\r\n";
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            Print(result);

            return intSerial;
        }

        #endregion
    }
}
