using Newtonsoft.Json;
using System;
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

        public MainWindow()
        {
            InitializeComponent();
        }

        #region [ TCP ]

        private void btnListener_Click(object sender, RoutedEventArgs e)
        {
            if (this._IsRun == true) { return; }

            // A port that isn't a number throws here, before the listener starts, and _IsRun stays
            // false.
            int port = Convert.ToInt32(txtPort.Text.Trim());

            _TcpListener = new TcpListener(new IPEndPoint(IPAddress.Any, port));
            _TcpListener.Start();
           
            _IsRun = true;

            Print("Listener (" + port + ") was started");

            Task task = new Task(() =>
            {
                while (_IsRun)
                {
                    #region [ 探頭是否有連線進來 ]

                    if (_TcpClient == null)
                    {
                        // 阻塞方法(blocking), 當 listen這個port有新的連線進來時,會把物件實體化
                        _TcpClient = _TcpListener.AcceptTcpClient();

                        Print("A new connected! remote:" + _TcpClient.Client.RemoteEndPoint.ToString());

                        _NetStream = _TcpClient.GetStream();
                        
                        // The device gets the current UTC time as "@UTC,yyyy-MM-dd HH:mm:ss#" as
                        // soon as it connects, before any packet is read.
                        byte[] strResponse = Encoding.Default.GetBytes(string.Format("@UTC,{0}#", DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss")));
                        _NetStream.Write(strResponse, 0, strResponse.Length);
                    }

                    #endregion

                    #region [ TCP Data Revice ]

                    // Checked on every loop pass with no wait between passes, so the loop keeps
                    // polling while no data is buffered. Only one client is ever accepted, because
                    // _TcpClient is never reset to null.
                    if (_TcpClient.Connected && _NetStream.DataAvailable)
                    {
                        byte[] data = null;
                        // Available reports only the bytes already buffered, so a packet split
                        // across reads reaches Analysis in pieces, and two packets that arrive
                        // together reach it as one buffer.
                        data = new byte[_TcpClient.Available];
                        _NetStream.Read(data, 0, data.Length);
                        
                        string strHex = BitConverter.ToString(data, 0, data.Length).Replace("-", "");
                        string strAscII = Encoding.ASCII.GetString(data, 0, data.Length).Trim((char)0x00);

                        Print("HEX:" + strHex + " ASCII:" + strAscII);

                        int intResult = Analysis(data);
                        if (intResult!=-1)
                        {
                            byte[] strResponse = Encoding.Default.GetBytes(string.Format("@ACK,{0}#", intResult));
                            _NetStream.Write(strResponse, 0, strResponse.Length);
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
