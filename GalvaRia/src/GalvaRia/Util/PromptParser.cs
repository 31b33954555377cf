/*
 * Turns a small XML markup message into a WPF Paragraph. Parse loads the string as XML, walks only
 * the root element's direct children, and keeps text, line breaks and anchors as private Node
 * records, dropping everything else. ParseParagraph maps those records to text, LineBreak and
 * Hyperlink inlines. Each link is wired either to the caller's handler or to the built-in launcher
 * with a copy-link menu. Any exception while parsing or building falls back to a paragraph holding
 * the raw message as plain text.
 */
namespace GalvaRia.Util
{
    using GalvaRia.Properties;
    using System;
    using System.Collections.Generic;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Navigation;
    using System.Xml;
    using Utilities;

    /// <summary>
    /// Limited HTML parser which generates an Inline collection given a message string.
    /// </summary>
    public static class PromptParser
    {
        /// <summary>
        /// Generates a new Paragraph.
        /// </summary>
        /// <param name="message">Text to translate.</param>
        /// <param name="handler">Invoked when Link is clicked.</param>
        public static Paragraph ParseParagraph(string message, RequestNavigateEventHandler handler = null)
        {
            Paragraph paragraph = new Paragraph();
            try
            {
                // Parse throws on malformed XML, such as an unclosed tag, and control jumps to the
                // outer catch.
                foreach (Node node in Parse(message))
                {
                    if (node is Break)
                    {
                        paragraph.Inlines.Add(new LineBreak());
                    }
                    else if (node is Text)
                    {
                        var text = node as Text;
                        paragraph.Inlines.Add(text.Body);
                    }
                    else if (node is Link)
                    {
                        var link = node as Link;
                        var body = new Hyperlink();
                        body.Inlines.Add(link.Body);

                        // Links are shown without an underline.
                        body.TextDecorations = null;

                        // A link without href has a null Url, so StartsWith throws here and the
                        // whole message falls back to plain text. When a handler is given,
                        // non-https links call it with the Hyperlink as sender and null args, so
                        // the handler gets no URI and must read the URL from the sender's Tag.
                        if (handler != null && !link.Url.StartsWith("https://"))
                        {
                            body.Click += (s, e) =>
                            {
                                handler(s, null);
                            };

                            body.ToolTip = link.Title;
                            body.Tag = link.Url;
                        }
                        else
                        {
                            // This branch covers https links, and every link when no handler is
                            // given; the menu item keeps its own copy of the URL in Tag for
                            // OnCopyLinkClicked.
                            var copyLink = new MenuItem { Header = Resources.MenuCopyLink };
                            copyLink.Tag = link.Url;
                            copyLink.Click += OnCopyLinkClicked;
                            body.ContextMenu = new ContextMenu();
                            body.ContextMenu.Items.Add(copyLink);
                            // In this branch, the caller's handler, if any, receives real
                            // RequestNavigate args; without a handler, OnLinkClicked opens the
                            // URI.
                            body.RequestNavigate += handler ?? OnLinkClicked;
                            body.ToolTip = link.Title ?? link.Url;

                            // An invalid URL leaves NavigateUri unset; the error is logged and the
                            // rest of the message still renders.
                            try
                            {
                                body.NavigateUri = new Uri(link.Url);
                            }
                            catch (Exception e)
                            {
                                Logging.LogException(Logging.LogLevel.Error, e, "PromptParser.ParseParagraph", "Invalid URL in link tag's href");
                            }
                        }

                        paragraph.Inlines.Add(body);
                    }
                }

                return paragraph;
            }
            catch (Exception e)
            {
                Logging.LogException(Logging.LogLevel.Critical, e, "PromptParser.ParseParagraph", "failed to parse - text: \"{0}\"", message);
            }

            // failed to parse as XML, return basic paragraph
            paragraph = new Paragraph();
            // The raw message, markup included, is shown as plain text.
            paragraph.Inlines.Add(message);
            return paragraph;
        }

        /// <summary>
        /// Invoked when hyperlink is clicked.
        /// </summary>
        public static void OnLinkClicked(object sender, RequestNavigateEventArgs e)
        {
            // Starts a process for the absolute URI and marks the event handled so it stops
            // routing.
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }

        private static void OnCopyLinkClicked(object sender, System.Windows.RoutedEventArgs e)
        {
            // The URL comes from the menu item's Tag; if the source is not a MenuItem or the Tag
            // is not a string, nothing is copied.
            var menuItem = e.OriginalSource as MenuItem;
            var tag = menuItem?.Tag as string;

            if (tag != null)
            {
                System.Windows.Clipboard.SetText(tag);
            }
        }

        private static List<Node> Parse(string message)
        {
            var doc = new XmlDocument();
            // With a null resolver, external DTDs and entities referenced by the message are not
            // fetched while loading.
            doc.XmlResolver = null;
            doc.LoadXml(message);

            var nodes = new List<Node>();

            // The root element's name is not checked. For example, <m>Hi<br/><a
            // href='u'>go</a></m> yields Text "Hi", a Break, and a Link with Url "u" and Body
            // "go".
            foreach (XmlNode node in doc.DocumentElement.ChildNodes)
            {
                XmlNode href;
                XmlNode title;

                switch (node.Name)
                {
                    case Break.Name:
                        nodes.Add(new Break());
                        break;
                    case Text.Name:
                        nodes.Add(new Text() { Body = node.InnerText });
                        break;
                    case Link.Name:
                        href = node.Attributes.GetNamedItem(Link.UrlAttribute);
                        title = node.Attributes.GetNamedItem(Link.TooltipAttribute);

                        // A missing href or title attribute becomes null rather than an empty
                        // string.
                        nodes.Add(new Link()
                        {
                            Title = title == null ? null : title.Value,
                            Body = node.InnerText,
                            Url = href == null ? null : href.Value,
                        });
                        break;
                    // Any other node, such as a <b> element or a comment, is skipped together with
                    // everything inside it.
                    default:
                        continue;
                }
            }

            return nodes;
        }

        /// <summary>
        /// Empty base type; ParseParagraph dispatches on the concrete subtype.
        /// </summary>
        private class Node
        {
        }

        private class Break : Node
        {
            public const string Name = "br";
        }

        private class Text : Node
        {
            /// <summary>
            /// This matches XmlNode.Name for text nodes, which is "#text" rather than an element
            /// name.
            /// </summary>
            public const string Name = "#text";

            public string Body { get; set; }
        }

        private class Link : Node
        {
            public const string Name = "a";
            public const string UrlAttribute = "href";
            public const string TooltipAttribute = "title";

            public string Title { get; set; }
            public string Body { get; set; }
            public string Url { get; set; }
        }
    }
}
