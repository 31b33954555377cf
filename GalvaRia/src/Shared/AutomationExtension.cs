/*
 * Extension methods for UI Automation that find elements and act on them. The FindName overloads
 * match by name, automation ID or class name and retry through AutomationUtils.GetWithTimeout.
 * FindNameWithMaxDepth walks the raw tree to a depth limit, and FindElementWithPrefix polls child
 * names. The action helpers check the control type first, then use the matching pattern and report
 * success as a bool, catching failures instead of throwing. Dump renders a subtree as indented
 * text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Automation;

namespace Shared
{
  internal static class AutomationExtension
  {
    /// <summary>
    /// Take(2) stops after the second item, so a long sequence is never fully walked. An empty
    /// sequence gives false and exactly one item gives true.
    /// </summary>
    internal static bool ContainsOnlyOne<T>(this IEnumerable<T> enumerable) => enumerable.Take(2).Count() == 1;

    internal static AutomationElement FindName(this AutomationElement root, string name, bool recursive = false, bool offscreenAllowed = false) => FindName(root, name, TimeSpan.Zero, recursive, offscreenAllowed);

    /// <summary>
    /// The name may equal the element's Name, AutomationId or ClassName. Unless offscreenAllowed is
    /// set, offscreen elements are excluded. A zero timeout searches once, while a longer one
    /// retries about once a second. A null root yields null.
    /// </summary>
    internal static AutomationElement FindName(this AutomationElement root, string name, TimeSpan timeout, bool recursive = false, bool offscreenAllowed = false)
    {
      var findCondition = new OrCondition(new PropertyCondition(AutomationElement.NameProperty, name), new PropertyCondition(AutomationElement.AutomationIdProperty, name), new PropertyCondition(AutomationElement.ClassNameProperty, name));
      var noOffscreenCondition = new AndCondition(new PropertyCondition(AutomationElement.IsOffscreenProperty, false), findCondition);
      AutomationElement Getter() => root?.FindFirst(recursive ? TreeScope.Descendants : TreeScope.Children, offscreenAllowed ? findCondition : noOffscreenCondition);
      return AutomationUtils.GetWithTimeout(Getter, timeout);
    }

    internal static AutomationElement FindNameWithMaxDepth(this AutomationElement root, string name, int maxDepth) => AutomationUtils.GetWithTimeout(() => FindNameWithDepth(root, name, maxDepth, 0), TimeSpan.Zero);

    /// <summary>
    /// Depth-first search over the raw view, with the root at depth 0, so maxDepth 1 checks the
    /// root and its direct children but no grandchildren. Unlike FindName, the root itself can
    /// match and offscreen elements are not filtered out.
    /// </summary>
    static AutomationElement FindNameWithDepth(AutomationElement root, string name, int maxDepth, int currentDepth)
    {
      if(root == null || currentDepth > maxDepth) return null;

      var current = root.Current;
      if(current.Name == name || current.AutomationId == name || current.ClassName == name) return root;

      var walker = TreeWalker.RawViewWalker;
      var child = walker.GetFirstChild(root);
      while(child != null)
      {
        var found = FindNameWithDepth(child, name, maxDepth, currentDepth + 1);
        if(found != null) return found;
        child = walker.GetNextSibling(child);
      }

      return null;
    }

    /// <summary>
    /// Checks the direct children every 500 ms until one's Name starts with the prefix, ignoring
    /// case, or the timeout passes. Elements that disappear during the check are skipped. A zero
    /// timeout never enters the loop and returns null.
    /// </summary>
    internal static AutomationElement FindElementWithPrefix(this AutomationElement rootElement, string prefix, TimeSpan timeout)
    {
      var start = DateTime.Now;
      while(DateTime.Now - start < timeout)
      {
        var elements = rootElement.FindAll(TreeScope.Children, Condition.TrueCondition);
        foreach(AutomationElement element in elements)
        {
          try
          {
            if(MatchesPrefix(element, prefix)) return element;
          }
          catch(ElementNotAvailableException)
          {
            // ignored
          }
        }

        System.Threading.Thread.Sleep(TimeSpan.FromMilliseconds(500));
      }

      return null;
    }

    static bool MatchesPrefix(AutomationElement element, string prefix)
    {
      var name = element.GetCurrentPropertyValue(AutomationElement.NameProperty);
      // A missing or non-string name never matches.
      return name != null && name is string text && text.StartsWith(prefix, StringComparison.OrdinalIgnoreCase);
    }

    internal static IEnumerable<AutomationElement> EnumChildren(this AutomationElement element, ControlType type) => element.EnumDescendants(TreeScope.Children, type);
    internal static IEnumerable<AutomationElement> EnumChildren(this AutomationElement element, ControlType[] types) => element.EnumDescendants(TreeScope.Children, types);

    internal static IEnumerable<AutomationElement> EnumDescendants(this AutomationElement element, TreeScope scope, ControlType type) => element.EnumDescendants(scope, new[] { type });

    /// <summary>
    /// A single type uses one property condition, and several types are OR-ed together. A null
    /// element or an empty type array yields an empty sequence.
    /// </summary>
    internal static IEnumerable<AutomationElement> EnumDescendants(this AutomationElement element, TreeScope scope, ControlType[] types)
    {
      if(element == null) return Enumerable.Empty<AutomationElement>();

      if(types.Count() == 1) return element.FindAll(scope, new PropertyCondition(AutomationElement.ControlTypeProperty, types[0])).Cast<AutomationElement>();
      if(types.Count() > 1) return element.FindAll(scope, new OrCondition(types.Select(type => new PropertyCondition(AutomationElement.ControlTypeProperty, type)).ToArray())).Cast<AutomationElement>();

      return Enumerable.Empty<AutomationElement>();
    }

    internal static IEnumerable<AutomationElement> EnumButtons(this AutomationElement element) => element.EnumChildren(ControlType.Button);

    /// <summary>
    /// Climbs the control-view tree until the parent is the desktop root, then returns the element
    /// directly below the root.
    /// </summary>
    internal static AutomationElement GetTopLevelElement(this AutomationElement element)
    {
      AutomationElement parent;
      while((parent = TreeWalker.ControlViewWalker.GetParent(element)) != AutomationElement.RootElement)
        element = parent;
      return element;
    }

    /// <summary>
    /// Returns the current selection state for tree and list items. Any other control type, or a
    /// failure to read the pattern, gives null.
    /// </summary>
    internal static bool? IsSelected(this AutomationElement item)
    {
      try
      {
        if(item.Current.ControlType == ControlType.TreeItem || item.Current.ControlType == ControlType.ListItem)
        {
          var pattern = item.GetCurrentPattern(SelectionItemPattern.Pattern) as SelectionItemPattern;
          return pattern.Current.IsSelected;
        }
      }
      catch
      {
        // ignored
      }

      return null;
    }

    /// <summary>
    /// On maps to true and Off to false. Indeterminate, non-checkbox elements and failures all give
    /// null.
    /// </summary>
    internal static bool? IsChecked(this AutomationElement checkBox)
    {
      try
      {
        if(checkBox.Current.ControlType == ControlType.CheckBox)
        {
          var pattern = checkBox.GetCurrentPattern(TogglePattern.Pattern) as TogglePattern;
          if(pattern.Current.ToggleState == ToggleState.Indeterminate) return null;
          return pattern.Current.ToggleState == ToggleState.On;
        }
      }
      catch
      {
        // ignored
      }
      return null;
    }

    /// <summary>
    /// Toggles once only when the current state differs from the request, and returns true only
    /// when a toggle was issued. Indeterminate is toggled only for a false request, and a null
    /// request never toggles.
    /// </summary>
    internal static bool SetChecked(this AutomationElement checkBox, bool? check)
    {
      try
      {
        if(checkBox.Current.ControlType == ControlType.CheckBox)
        {
          var pattern = checkBox.GetCurrentPattern(TogglePattern.Pattern) as TogglePattern;
          if(pattern.Current.ToggleState == ToggleState.On && check == false ||
             pattern.Current.ToggleState == ToggleState.Off && check == true ||
             pattern.Current.ToggleState == ToggleState.Indeterminate && check == false)
          {
            pattern.Toggle();
            return true;
          }
        }
      }
      catch
      {
        // ignored
      }
      return false;
    }

    /// <summary>
    /// Only Edit controls are written, through their value pattern. Any other control type or any
    /// failure returns false.
    /// </summary>
    internal static bool SetText(this AutomationElement edit, string text)
    {
      try
      {
        if(edit.Current.ControlType == ControlType.Edit)
        {
          var pattern = edit.GetCurrentPattern(ValuePattern.Pattern) as ValuePattern;
          pattern.SetValue(text);
          return true;
        }
      }
      catch
      {
        // ignored
      }
      return false;
    }

    /// <summary>
    /// Buttons and hyperlinks are invoked and radio buttons are selected. A failure is logged as a
    /// warning and returns false, and any other control type returns false without logging.
    /// </summary>
    internal static bool ClickButton(this AutomationElement button)
    {
      try
      {
        if(button.Current.ControlType == ControlType.Button || button.Current.ControlType == ControlType.Hyperlink)
        {
          var pattern = button.GetCurrentPattern(InvokePattern.Pattern) as InvokePattern;
          pattern.Invoke();
          return true;
        }

        if(button.Current.ControlType == ControlType.RadioButton)
        {
          var pattern = button.GetCurrentPattern(SelectionItemPattern.Pattern) as SelectionItemPattern;
          pattern.Select();
          return true;
        }
      }
      catch(Exception e)
      {
        Logger.LogException(Logger.LogLevel.Warning, e, $"Failed to click button: {button}");
      }
      return false;
    }

    /// <summary>
    /// Invokes the menu item. If that throws, it falls back to expanding the item as a submenu.
    /// Items that are not menu items return false.
    /// </summary>
    internal static bool ClickMenu(this AutomationElement menuitem)
    {
      if(menuitem.Current.ControlType == ControlType.MenuItem)
      {
        try
        {
          var pattern = menuitem.GetCurrentPattern(InvokePattern.Pattern) as InvokePattern;
          pattern.Invoke();
          return true;
        }
        catch
        {
          try
          {
            var pattern = menuitem.GetCurrentPattern(ExpandCollapsePattern.Pattern) as ExpandCollapsePattern;
            pattern.Expand();
            return true;
          }
          catch
          {
            // ignored
          }
        }
      }
      return false;
    }

    /// <summary>
    /// Any failure, including an element with no window pattern, returns false.
    /// </summary>
    internal static bool Close(this AutomationElement window)
    {
      try
      {
        (window.GetCurrentPattern(WindowPattern.Pattern) as WindowPattern).Close();
        return true;
      }
      catch
      {
        // ignored
      }
      return false;
    }

    /// <summary>
    /// Writes one line per element, indented one space per level, as "- Class (type): 'Name'
    /// (AutomationId)", then recurses into all children. A NullReferenceException while reading the
    /// element gives a "- null" line with no trailing newline.
    /// </summary>
    internal static string Dump(this AutomationElement element, bool recurse = true, int level = 0)
    {
      string dump;
      try
      {
        dump = new string(' ', level) + "- " + element.Current.ClassName + " (" + element.Current.ControlType?.LocalizedControlType + "): '" + element.Current.Name + "' (" + element.Current.AutomationId + ")\n";
      }
      catch(NullReferenceException)
      {
        return new string(' ', level) + "- null";
      }

      if(recurse)
        foreach(AutomationElement child in element.FindAll(TreeScope.Children, Condition.TrueCondition))
          dump += child.Dump(true, level + 1);

      return dump;
    }
  }
}
