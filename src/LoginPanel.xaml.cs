/*
 * Runs a sign-in form. It fetches a captcha, posts the user's credentials and captcha answer to a
 * web login endpoint, and on success replaces itself in the main window with a logout panel
 * showing the account's play counts. Network calls run on thread-pool threads, and every control
 * update goes back through the Dispatcher. The captcha fields are written by that background work
 * and read by the login click, so a login sent before the captcha arrives carries a null id.
 * Remembered credentials are loaded in the constructor and written back only after a successful
 * login.
 */
using System;

namespace AlleTo {
    public partial class LoginPanel : global::System.Windows.Controls.UserControl {
        
        /// <summary>
        /// Cleared at the start of each refresh, built from the id, and cleared again on the UI
        /// thread if no id came back.
        /// </summary>
        private string CaptchaUrl;
        /// <summary>
        /// Holds the id returned by the captcha request with its surrounding double quotes trimmed,
        /// and is sent as captcha_id on login. It is null when the request returned nothing.
        /// </summary>
        private string CaptchaID;
        
        /// <summary>
        /// These statics are shared by every LoginPanel instance and are filled only when the
        /// server answers r == 0.
        /// </summary>
        public static string LoginName;
        public static int LoginPlayed;
        public static int LoginLiked;
        public static int LoginBanned;
        /// <summary>
        /// Set true on success and false on a null or r == 1 result. Grid_MouseLeave reads it to
        /// decide whether to restore the main window's panels.
        /// </summary>
        public static bool HasLoginOn = false;
        /// <summary>
        /// Overwritten from defCheckBox1 on every login click.
        /// </summary>
        public static bool AutoLogin = true;
        
        public LoginPanel()
        {
            this.InitializeComponent();
            // Both boxes start checked, so by default the login is remembered and AutoLogin stays
            // true.
            defCheckBox1.isChecked = true;
            defCheckBox2.isChecked = true;
            // RememberUserInfo is saved on every login click, even one that then fails, but UserID
            // and UserPassword change only after a success.
            if (AlleTo.Properties.Settings.Default.RememberUserInfo)
            {
                textBox1.Text = AlleTo.Properties.Settings.Default.UserID;
                // The password is kept encrypted for this Windows user. A value that doesn't
                // decrypt, such as an empty one or one saved in plain text before, is used as it is.
                try
                {
                    passwordBox1.Password = System.Text.Encoding.UTF8.GetString(System.Security.Cryptography.ProtectedData.Unprotect(
                        Convert.FromBase64String(AlleTo.Properties.Settings.Default.UserPassword), null, System.Security.Cryptography.DataProtectionScope.CurrentUser));
                }
                catch
                {
                    passwordBox1.Password = AlleTo.Properties.Settings.Default.UserPassword;
                }
            }
            // The captcha is requested once the control has loaded, so image1 exists when the
            // callback sets its source.
            this.Loaded += new System.Windows.RoutedEventHandler(this.UpdateCaptcha);
        }
        /// <summary>
        /// Neither argument is used, which is why the label click can pass nulls.
        /// </summary>
        public void UpdateCaptcha(object sender, System.Windows.RoutedEventArgs e)
        {
            CaptchaUrl = null;
            System.Threading.ThreadPool.QueueUserWorkItem(state =>
            {
                CaptchaID = new ConnectionBase(false).Get("http://douban.fm/j/new_captcha");
                // The response is a quoted string, so a body of "abc" in quotes becomes abc.
                if (CaptchaID != null) CaptchaID = CaptchaID.Trim(new char[] { '"' });
                // The URL is built even for a null id. The check on the UI thread below throws it
                // away.
                CaptchaUrl = "http://douban.fm/misc/captcha?size=m&id=" + CaptchaID;
                this.Dispatcher.BeginInvoke((Action)(() =>
                {
                    // A null or empty id clears both fields and leaves the previous image in
                    // place.
                    if (string.IsNullOrEmpty(CaptchaID))
                    {
                        CaptchaID = null;
                        CaptchaUrl = null;
                        return;
                    }
                    var cap_bitmap = new System.Windows.Media.Imaging.BitmapImage(new Uri(CaptchaUrl, UriKind.Absolute));
                    image1.Source = cap_bitmap;
                    // label4 is cleared once the image has downloaded. Clicking label4 requests a
                    // new captcha.
                    cap_bitmap.DownloadCompleted += (source, args) =>
                    {
                        label4.Content = "";
                    };
                }));
            });
        }

        /// <summary>
        /// Builds the login form on the UI thread and saves the remember preference at once. It
        /// then posts on a pool thread and applies the result back on the UI thread.
        /// </summary>
        private void button1_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            var parameters = new Parameters(false);
            parameters.Add("source", "radio");
            parameters.Add("alias", textBox1.Text.Trim());
            parameters.Add("form_password", passwordBox1.Password.Trim());
            parameters.Add("captcha_solution", textBox2.Text.Trim());
            parameters.Add("captcha_id", CaptchaID);
            parameters.Add("from", "mainsite");
            if (defCheckBox2.isChecked)
            {
                parameters.Add("remember", "on");
                AlleTo.Properties.Settings.Default.RememberUserInfo = true;
                AlleTo.Properties.Settings.Default.Save();
            }
            else
            {
                AlleTo.Properties.Settings.Default.RememberUserInfo = false;
                AlleTo.Properties.Settings.Default.Save();
            }
            if (defCheckBox1.isChecked)
                AutoLogin = true;
            else
                AutoLogin = false;
            System.Threading.ThreadPool.QueueUserWorkItem(state =>
            {
                var conn = new ConnectionBase(false);
                var result = conn.Post("http://douban.fm/j/login", System.Text.Encoding.UTF8.GetBytes(parameters.ToString()));
                // A null result from parsing is treated as a network or login failure below.
                LogOnResult logonresult = LogOnResult.FromJson(result);
                // Invoke blocks the worker thread until the UI has been updated.
                this.Dispatcher.Invoke((Action)(() =>
                {
                    if (logonresult == null)
                    {
                        label7.Content = "登录失败，请检查网络或者重新登录！";
                        HasLoginOn = false;
                    }
                    else if (logonresult.r == 1)
                    {
                        // An r of 1 shows the server's own error text.
                        label7.Content = logonresult.err_msg;
                        HasLoginOn = false;
                    }
                    else if (logonresult.r == 0)
                    {
                        // Any r other than 0 or 1 changes no label or state.
                        if (defCheckBox2.isChecked)
                        {
                            AlleTo.Properties.Settings.Default.UserID = textBox1.Text;
                            // The password is encrypted for the current Windows user and
                            // Base64-encoded so it fits the string setting. The constructor
                            // reverses both steps.
                            AlleTo.Properties.Settings.Default.UserPassword = Convert.ToBase64String(System.Security.Cryptography.ProtectedData.Protect(
                                System.Text.Encoding.UTF8.GetBytes(passwordBox1.Password), null, System.Security.Cryptography.DataProtectionScope.CurrentUser));
                            AlleTo.Properties.Settings.Default.Save();
                        }
                        else
                        {
                            // Blanking these stops the constructor from refilling the form next
                            // time.
                            AlleTo.Properties.Settings.Default.UserID = "";
                            AlleTo.Properties.Settings.Default.UserPassword = "";
                            AlleTo.Properties.Settings.Default.Save();
                        }
                        ConnectionBase.SaveCookies();
                        HasLoginOn=true;
                        LoginName=logonresult.user_info.name;
                        LoginPlayed= logonresult.user_info.play_record.played;
                        LoginLiked = logonresult.user_info.play_record.liked;
                        LoginBanned = logonresult.user_info.play_record.banned; 
                        // The cast throws InvalidCastException if the application's main window is
                        // not a MainWindow.
                        MainWindow mainWindow = (MainWindow)System.Windows.Application.Current.MainWindow;
                        // Clearing first leaves the new logout panel as the only child of
                        // stackPanel1.
                        mainWindow.stackPanel1.Children.Clear();
                        LogoutPanel logoutPanel = new LogoutPanel();
                        mainWindow.stackPanel1.Children.Add(logoutPanel);
                        logoutPanel.label1.Content = logonresult.user_info.name;
                        logoutPanel.label2.Content = "累计收听" + logonresult.user_info.play_record.played.ToString()+"首";
                        logoutPanel.label3.Content = "加红心" + logonresult.user_info.play_record.liked.ToString() + "首";
                        logoutPanel.label4.Content = "不再收听" + logonresult.user_info.play_record.banned.ToString() + "首";
                    }
                }));
            });
        }

        private void label4_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            UpdateCaptcha(null, null);
        }

        private void button3_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start("http://www.douban.com/accounts/register");
        }

        /// <summary>
        /// While no one is logged in, moving the pointer away restores stackPanel2 and stackPanel3
        /// and drops this form, along with anything typed in it.
        /// </summary>
        private void Grid_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (!HasLoginOn)
            {
                MainWindow mainWindow = (MainWindow)System.Windows.Application.Current.MainWindow;
                mainWindow.stackPanel1.Children.Clear();
                mainWindow.stackPanel1.Children.Add(mainWindow.stackPanel2);
                mainWindow.stackPanel1.Children.Add(mainWindow.stackPanel3);
            }
        }
    }
}
