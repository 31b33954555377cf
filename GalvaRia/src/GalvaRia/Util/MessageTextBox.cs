/*
 * A read-only, borderless text box with no scroll bars that displays a message string. Setting
 * MessageBody clears the document and replaces it with the single paragraph
 * PromptParser.ParseParagraph builds, passing LinkClickHandler along for links. The base layout
 * properties are fixed in the constructor and exposed again only through getter-only properties
 * that hide the base ones.
 */
namespace GalvaRia.Util
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Navigation;

    public class MessageTextBox : RichTextBox
    {
        /// <summary>
        /// Invoked when a link in the message is clicked.
        /// </summary>
        public System.Windows.Navigation.RequestNavigateEventHandler LinkClickHandler { get; set; }

        public MessageTextBox()
        {
            base.IsReadOnly = true;
            base.IsDocumentEnabled = true;
            base.VerticalScrollBarVisibility = System.Windows.Controls.ScrollBarVisibility.Hidden;
            base.HorizontalScrollBarVisibility = System.Windows.Controls.ScrollBarVisibility.Hidden;
            base.BorderThickness = new Thickness(0);

            // Offset the document's page padding so the text aligns with the parent
            this.Loaded += (s, e) =>
            {
                var pagePadding = this.Document.PagePadding;
                // Each side of the page padding is negated to cancel it; for example, a left page
                // padding of 5 becomes a left Padding of -5.
                this.Padding = new Thickness(-pagePadding.Left, -pagePadding.Top, -pagePadding.Right, -pagePadding.Bottom);
            };
        }

        public new bool IsReadOnly => base.IsReadOnly;

        public new bool IsDocumentEnabled => base.IsDocumentEnabled;

        public new ScrollBarVisibility VerticalScrollBarVisibility => base.VerticalScrollBarVisibility;

        public new ScrollBarVisibility HorizontalScrollBarVisibility => base.HorizontalScrollBarVisibility;

        public new Thickness BorderThickness => base.BorderThickness;

        public string MessageBody
        {
            // There is no getter, so the current value can only be read through
            // GetValue(MessageBodyProperty).
            set { SetValue(MessageBodyProperty, value); }
        }

        public static readonly DependencyProperty MessageBodyProperty =
          DependencyProperty.Register("MessageBody", typeof(string), typeof(MessageTextBox),
            new FrameworkPropertyMetadata(null, OnMessageBodyPropertyChanged));

        private static void OnMessageBodyPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            var target = source as MessageTextBox;
            var newValue = e.NewValue as string;
            target.Document.Blocks.Clear();
            // LinkClickHandler is read at the moment the body changes, so it must be set before
            // MessageBody to affect links; setting it later leaves the existing paragraph
            // unchanged.
            target.Document.Blocks.Add(PromptParser.ParseParagraph(newValue, target.LinkClickHandler));
        }
    }
}
