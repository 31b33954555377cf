/*
 * A read-only RichTextBox that renders its MessageBody string through PromptParser.ParseParagraph,
 * replacing the document each time the property changes. LinkClickHandler and Logger are read at
 * that moment, so they must be set before MessageBody to affect the links that get built.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace Shared.UI
{
    public class MessageTextBox : RichTextBox
    {
        public static readonly DependencyProperty MessageBodyProperty = DependencyProperty.Register("MessageBody", typeof(string), typeof(MessageTextBox),
            new FrameworkPropertyMetadata(null, OnMessageBodyPropertyChanged));

        public RequestNavigateEventHandler LinkClickHandler { get; set; }
        public Action<string> Logger { get; set; }

        public MessageTextBox()
        {
            // Fixed here; the new read-only properties below shadow these members, so code holding
            // a MessageTextBox reference cannot set them.
            base.IsReadOnly = true;
            base.IsDocumentEnabled = true;
            base.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
            base.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
            base.BorderThickness = new Thickness(0.0);

            // Undo the default padding so the text aligns with other labels

            Loaded += (s, e) =>
            {
                // Negating PagePadding cancels it: a page padding of 5 on every side gives Padding
                // -5, so text starts at the control's edge.
                var offsets = Document.PagePadding;
                Padding = new Thickness(-offsets.Left, -offsets.Top, -offsets.Right, -offsets.Bottom);
            };
        }

        public new bool IsReadOnly => base.IsReadOnly;
        public new bool IsDocumentEnabled => base.IsDocumentEnabled;
        public new ScrollBarVisibility VerticalScrollBarVisibility => base.VerticalScrollBarVisibility;
        public new ScrollBarVisibility HorizontalScrollBarVisibility => base.HorizontalScrollBarVisibility;
        public new Thickness BorderThickness => base.BorderThickness;

        public string MessageBody
        {
            get => (string)GetValue(MessageBodyProperty);
            set => SetValue(MessageBodyProperty, value);
        }

        private static void OnMessageBodyPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            var textBox = source as MessageTextBox;

            string messageBody = e.NewValue as string;
            // A null value leaves the previous paragraph in place rather than clearing it.
            if (messageBody != null)
            {
                textBox.Document.Blocks.Clear();
                textBox.Document.Blocks.Add(PromptParser.ParseParagraph(
                    message: messageBody,
                    handler: textBox.LinkClickHandler,
                    logger: textBox.Logger));
            }
        }
    }
}
