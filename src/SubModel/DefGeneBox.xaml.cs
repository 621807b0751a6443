/*
 * A WPF control whose button shows a fixed label while hovered, restores its earlier content on
 * leave, and forwards clicks to ButtonClicked subscribers.
 */
namespace AlleTo.SubModel {
    
    
    /// <summary>
    /// DefGeneBox
    /// </summary>
    public partial class DefGeneBox : System.Windows.Controls.UserControl {
        
        public delegate void ButtonClickedEventHandler(object sender);

        public event ButtonClickedEventHandler ButtonClicked;

        /// <summary>
        /// Text saved on MouseEnter so MouseLeave can restore it.
        /// </summary>
        private string savedContent = "";

        public DefGeneBox() {
            InitializeComponent();
        }

        private void button1_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e) {
            // Saved as a string, so non-string content returns as its text.
            savedContent = button1.Content.ToString();
            button1.Content = "收听";
        }

        private void button1_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e) {
            button1.Content = savedContent;
        }

        private void button1_Click(object sender, System.Windows.RoutedEventArgs e) {
            // Raises only with handlers attached, passing the button but not the event args.
            if (ButtonClicked != null) {
                ButtonClicked(sender);
            }
        }

    }
}
