/*
 * Turns a small XML markup into a WPF Paragraph in two passes. Parse loads the message as XML and
 * flattens it into Body, Text, Break and Link nodes, then ParseParagraph maps each node to an
 * inline. The root element's name is not checked; only its text-align attribute is read. A message
 * that is not well-formed XML, or that throws while being built, is shown as one plain run of the
 * raw text, tags included.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Navigation;
using System.Xml;

namespace Shared.UI
{
    public static class PromptParser
    {
        /// <summary>
        /// Read when each link is built, so changing it affects only paragraphs parsed afterwards.
        /// </summary>
        public static string MenuCopyLinkText { get; set; } = "Copy link";

        public class Node { }

        public class Body : Node
        {
            public const string TextAlign = "text-align";
            public const string Center = "center";
            public const string Bold = "b";

            public bool Centered { get; set; }
        }

        public class Break : Node
        {
            public const string Name = "br";
        }

        public class Text : Node
        {
            public const string Name = "#text";

            public string Body { get; set; }
            public bool Bold { get; set; }
        }

        public class Link : Node
        {
            public const string Name = "a";
            public const string UrlAttribute = "href";
            public const string TooltipAttribute = "title";

            public string Title { get; set; }
            public string Body { get; set; }
            public string Url { get; set; }
        }

        public static Paragraph ParseParagraph(string message, RequestNavigateEventHandler handler = null, Action<string> logger = null)
        {
            try
            {
                var inlines = PromptParser.Parse(message, logger);
                if (inlines != null && inlines.Count > 0)
                {
                    var paragraph = new Paragraph();
                    foreach (var node in inlines)
                    {
                        // The Body node carries no text; it only sets the paragraph's alignment.
                        if (node is Body)
                        {
                            if ((node as Body).Centered)
                            {
                                paragraph.TextAlignment = System.Windows.TextAlignment.Center;
                            }
                        }
                        else if (node is Break)
                        {
                            paragraph.Inlines.Add(new LineBreak());
                        }
                        else if (node is Text)
                        {
                            var text = (node as Text);
                            if (text.Bold)
                            {
                                paragraph.Inlines.Add(new Bold(new Run(text.Body)));
                            }
                            else
                            {
                                paragraph.Inlines.Add(text.Body);
                            }
                        }
                        else if (node is Link)
                        {
                            var linkNode = (node as Link);

                            var hyperlink = new Hyperlink();
                            hyperlink.Inlines.Add(linkNode.Body);
                            hyperlink.TextDecorations = null;

                            // If we have no external handler or the link is HTTPS, treat the URL as an HTML link.

                            if (handler == null || linkNode.Url.StartsWith("https://"))
                            {
                                var copyLink = new MenuItem { Header = MenuCopyLinkText };
                                // The URL is kept in the menu item's Tag so OnCopyLinkClicked can
                                // copy it.
                                copyLink.Tag = linkNode.Url;
                                copyLink.Click += OnCopyLinkClicked;

                                hyperlink.ContextMenu = new ContextMenu();
                                hyperlink.ContextMenu.Items.Add(copyLink);

                                // A supplied handler replaces OnLinkClicked; the tooltip falls
                                // back to the URL when there is no title.
                                hyperlink.RequestNavigate += handler ?? OnLinkClicked;
                                hyperlink.ToolTip = linkNode.Title ?? linkNode.Url;

                                try
                                {
                                    // A failure here, such as a relative, malformed or missing
                                    // href, is logged and leaves the link without a NavigateUri,
                                    // but the link is still added.
                                    hyperlink.NavigateUri = new Uri(linkNode.Url);
                                }
                                catch
                                {
                                    logger?.Invoke("Invalid URL in link tag's href - url: " + linkNode.Url);
                                }
                            }
                            else
                            {
                                // Other links go to the handler on Click with null event
                                // arguments, so the handler must take the URL from the Tag of the
                                // hyperlink passed as sender.
                                hyperlink.Click += (s, e) => { handler(s, null); };
                                hyperlink.ToolTip = linkNode.Title;
                                hyperlink.Tag = linkNode.Url;
                            }

                            paragraph.Inlines.Add(hyperlink);
                        }
                    }
                    return paragraph;
                }
            }
            catch
            {
                logger?.Invoke("Failed to parse - text: '" + message + "'");
            }
            // Fallback for a null parse result or any exception: the message text, markup and all,
            // as one run.
            return new Paragraph { Inlines = { message } };
        }

        /// <summary>
        /// Default navigation: opens the absolute URI through Process.Start and marks the event
        /// handled.
        /// </summary>
        public static void OnLinkClicked(object sender, RequestNavigateEventArgs e)
        {
            Process.Start(e.Uri.AbsoluteUri);
            e.Handled = true;
        }

        public static List<Node> Parse(string message, Action<string> logger = null)
        {
            try
            {
                var xmlDocument = new XmlDocument();
                // With no resolver, external DTDs and entities referenced by the message are not
                // fetched.
                xmlDocument.XmlResolver = null;
                // The message needs a single root element, e.g. "<p>Hi</p>"; bare text such as
                // "Hi" raises XmlException, and Parse returns null.
                xmlDocument.LoadXml(message);

                var result = new List<Node>();
                result.Add(new Body { Centered = (xmlDocument.DocumentElement.Attributes.GetNamedItem(Body.TextAlign)?.Value == Body.Center) });
                AddChildren(xmlDocument.DocumentElement.ChildNodes, result);

                return result;
            }
            catch (XmlException)
            {
                logger?.Invoke("Invalid XML - text: '" + message + "'");
            }
            // Reached only after an XmlException; any other exception leaves Parse and is caught
            // by ParseParagraph.
            return null;
        }

        /// <summary>
        /// Flattens children in document order. Example: &lt;p&gt;Hi
        /// &lt;b&gt;you&lt;/b&gt;&lt;br/&gt;&lt;a href="..."&gt;go&lt;/a&gt;&lt;/p&gt; gives, after
        /// the Body node, Text "Hi ", bold Text "you", a Break and Link "go". Other elements are
        /// skipped along with all their content, and so are non-text nodes such as CDATA. Bold
        /// applies only to text nodes, so a link inside &lt;b&gt; is not bold.
        /// </summary>
        private static void AddChildren(XmlNodeList children, List<Node> list, bool bold = false)
        {
            foreach (XmlNode child in children)
            {
                switch (child.Name)
                {
                    case Body.Bold: // <b>
                        AddChildren(child.ChildNodes, list, bold: true);
                        break;
                    case Break.Name: // <br />
                        list.Add(new Break());
                        break;
                    case Text.Name:
                        list.Add(new Text { Body = child.InnerText, Bold = bold });
                        break;
                    case Link.Name: // <a href="URL" title="Optional Tips">My URL Link</a>
                        var urlAttribute = child.Attributes.GetNamedItem(Link.UrlAttribute);
                        var titleAttribute = child.Attributes.GetNamedItem(Link.TooltipAttribute);

                        list.Add(new Link
                        {
                            Title = titleAttribute?.Value,
                            Body = child.InnerText,
                            Url = urlAttribute?.Value
                        });
                        break;
                }
            }
        }

        private static void OnCopyLinkClicked(object sender, RoutedEventArgs e)
        {
            // Nothing is copied when the source is not a MenuItem or its Tag is not a string.
            var menuItem = e.OriginalSource as MenuItem;
            var tag = menuItem?.Tag as string;

            if (tag != null)
            {
                Clipboard.SetText(tag);
            }
        }
    }
}
