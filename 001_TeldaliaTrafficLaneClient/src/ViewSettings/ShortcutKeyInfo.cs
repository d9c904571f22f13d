/*
 * Builds keyboard shortcuts for a view by pairing TextBlock labels with buttons, check boxes or
 * radio buttons in its logical tree. MakeDicShortcutKeyInfo finds the pairs, takes each key from
 * ShortcutKeyForView and writes the keys back when any of them was empty. The returned dictionary
 * is then passed to SetActive, DoAction and SetLabelsVisible, which highlight or trigger the
 * mapped controls or show their labels. Lookups that miss or throw return false.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Teldalia.TrafficLane.Client.ViewSettings
{
    public class ShortcutKeyInfo
    {
        /// <summary>
        /// Uses the upper-cased key when one is given and shows it in the label; with an empty key,
        /// the label's text supplies the key. Example: key "s" sets the label to "S" and Key to
        /// Key.S, while an empty key with label text "F2" gives Key.F2.
        /// </summary>
        public ShortcutKeyInfo(string key, string name, TextBlock label, object control)
        {
            this.Name = name;

            var keyText = string.Empty;
            if (key != string.Empty)
            {
                keyText = key.ToUpper();
            }

            if (label != null)
            {
                if (keyText == string.Empty)
                {
                    keyText = label.Text;
                }
                else
                {
                    label.Text = keyText;
                }
            }

            // The comparison is in lower case, so "esc", "ESC" or "Escape", from either the key or
            // the label, all become "Escape" for KeyConverter.
            if (keyText.ToLower() == "esc" || keyText.ToLower() == "escape")
            {
                keyText = "Escape";
            }

            var converter = new KeyConverter();
            // KeyConverter throws on text it cannot parse, and the catch in MakeDicShortcutKeyInfo
            // absorbs that.
            this.Key = (Key)converter.ConvertFromString(keyText);
            this.Label = label;
            this.Control = control;
        }

        public Key Key { get; set; }
        public string Name { get; set; }
        public TextBlock Label { get; set; }
        public object Control { get; set; }

        /// <summary>
        /// Every error is swallowed, and whatever was collected so far is returned. A duplicate key
        /// makes Dictionary.Add throw, so it ends the scan early and skips saving.
        /// </summary>
        public static Dictionary<Key, ShortcutKeyInfo> MakeDicShortcutKeyInfo(UserControl owner)
        {
            var dicShortcutKeyInfo = new Dictionary<Key, ShortcutKeyInfo>();

            try
            {
                var viewName = owner.Name;
                // Collects TextBlocks at any depth, in tree order.
                var labels = DescendantObjects<TextBlock>(owner);

                var keyEmpty = false;
                foreach (var label in labels)
                {
                    // Pairing is by name: a label named "txtscRun" yields "Run". SearchObject then
                    // matches the first control whose lower-cased name ends with "run", such as
                    // "btnRun".
                    if (label.Name.IndexOf("txtsc") >= 0)
                    {
                        var name = label.Name.Replace("txtsc", "");
                        var control = SearchObject(owner, name);
                        if (control != null)
                        {
                            // A single empty stored key is enough to have all keys written back
                            // below; for that entry, the constructor falls back to the label text.
                            var key = ShortcutKeyForView.GetKeyCode(viewName, name);
                            if (key == string.Empty)
                            {
                                keyEmpty = true;
                            }

                            var info = new ShortcutKeyInfo(key, name, label, control);
                            dicShortcutKeyInfo.Add(info.Key, info);

                            // A Tag of "UP" or "DOWN" also maps that arrow key to the same entry.
                            if (label.Tag != null && label.Tag.ToString() == "UP")
                            {
                                dicShortcutKeyInfo.Add(Key.Up, info);
                            }

                            if (label.Tag != null && label.Tag.ToString() == "DOWN")
                            {
                                dicShortcutKeyInfo.Add(Key.Down, info);
                            }
                        }
                    }
                }

                // When every key came from the store, nothing is saved.
                if (!keyEmpty)
                {
                    return dicShortcutKeyInfo;
                }

                // Every entry's key is written, whether it was stored or not, and EndSave runs
                // even if SetKeyCode throws. An entry that is also under Up or Down appears twice
                // in Values, so it is written twice with the same key.
                ShortcutKeyForView.BeginSave();
                try
                {
                    foreach (var item in dicShortcutKeyInfo.Values)
                    {
                        ShortcutKeyForView.SetKeyCode(viewName, item.Name, item.Key.ToString());
                    }
                }
                finally
                {
                    ShortcutKeyForView.EndSave();
                }
            }
            catch (System.Exception)
            {
            }

            return dicShortcutKeyInfo;
        }

        /// <summary>
        /// Returns false when the key is unmapped or DoActive throws.
        /// </summary>
        public static bool SetActive(Dictionary<Key, ShortcutKeyInfo> dic, Key key, bool isActive)
        {
            if (!dic.ContainsKey(key))
            {
                return false;
            }

            try
            {
                dic[key].DoActive(isActive);
                return true;
            }
            catch (System.Exception)
            {
            }

            return false;
        }

        /// <summary>
        /// Follows the same return rule as SetActive, for DoAction.
        /// </summary>
        public static bool DoAction(Dictionary<Key, ShortcutKeyInfo> dic, Key key)
        {
            if (!dic.ContainsKey(key))
            {
                return false;
            }

            try
            {
                dic[key].DoAction();
                return true;
            }
            catch (System.Exception)
            {
            }

            return false;
        }

        /// <summary>
        /// Entries stored under two keys are set twice, with the same outcome.
        /// </summary>
        public static void SetLabelsVisible(Dictionary<Key, ShortcutKeyInfo> dic, bool isVisible)
        {
            foreach (var item in dic.Values)
            {
                item.ViewLabel(isVisible);
            }
        }

        private static List<T> DescendantObjects<T>(DependencyObject obj) where T : DependencyObject
        {
            var retObjects = new List<T>();
            DescendantObjects(retObjects, obj);
            return retObjects;
        }

        /// <summary>
        /// Recurses through the logical tree only. GetChildren can yield non-element items such as
        /// strings, which the type checks skip.
        /// </summary>
        private static void DescendantObjects<T>(List<T> list, DependencyObject obj) where T : DependencyObject
        {
            foreach (var child in LogicalTreeHelper.GetChildren(obj))
            {
                if (child is T)
                {
                    list.Add((T)child);
                }

                if (child is DependencyObject dobject)
                {
                    DescendantObjects(list, dobject);
                }
            }
        }

        /// <summary>
        /// The search is depth-first: a matching element wins over its descendants, and earlier
        /// siblings' subtrees are searched before later siblings.
        /// </summary>
        private static object SearchObject(DependencyObject obj, string name)
        {
            var lowerName = name.ToLower();

            foreach (var child in LogicalTreeHelper.GetChildren(obj))
            {
                if (child is RadioButton)
                {
                    var ctl = (RadioButton)child;
                    if (CheckRightText(ctl.Name.ToLower(), lowerName))
                    {
                        return ctl;
                    }
                }
                else if (child is CheckBox)
                {
                    var ctl = (CheckBox)child;
                    if (CheckRightText(ctl.Name.ToLower(), lowerName))
                    {
                        return ctl;
                    }
                }
                else if (child is Button)
                {
                    var ctl = (Button)child;
                    if (CheckRightText(ctl.Name.ToLower(), lowerName))
                    {
                        return ctl;
                    }
                }

                if (child is DependencyObject dobject)
                {
                    var retControl = SearchObject(dobject, lowerName);
                    if (retControl != null)
                    {
                        return retControl;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Example: target "btnrun" with filter "run" gives checkIndex 3, and Substring(3, 3) is
        /// "run", so the result is true. A filter longer than the target gives a negative index and
        /// false, and an empty string on either side is false.
        /// </summary>
        private static bool CheckRightText(string target, string filter)
        {
            if (target == string.Empty ||
                filter == string.Empty)
            {
                return false;
            }

            var filterLength = filter.Length;
            var checkIndex = target.Length - filterLength;
            if (checkIndex < 0)
            {
                return false;
            }

            var value = target.Substring(checkIndex, filterLength);
            return (value == filter);
        }

        public void ViewLabel(bool isVisible)
        {
            if (Label == null)
            {
                return;
            }

            // Hidden keeps the label's layout space.
            Label.Visibility = isVisible ? Visibility.Visible : Visibility.Hidden;
        }

        /// <summary>
        /// A disabled control always gets the inactive background, whatever isActive says. Any type
        /// other than the three handled here is left alone.
        /// </summary>
        public void DoActive(bool isActive)
        {
            var control = Control;
            if (control == null)
            {
                return;
            }

            if (control is RadioButton)
            {
                var ctl = (RadioButton)control;
                if (!ctl.IsEnabled)
                {
                    // ARGB 255,221,221,221 is the inactive background used in every branch, and
                    // 255,128,255,255 marks the active control.
                    ctl.Background = new SolidColorBrush(Color.FromArgb(255, 221, 221, 221));
                    return;
                }

                if (isActive)
                {
                    ctl.Background = new SolidColorBrush(Color.FromArgb(255, 128, 255, 255));
                    return;
                }

                ctl.Background = new SolidColorBrush(Color.FromArgb(255, 221, 221, 221));
            }
            else if (control is CheckBox)
            {
                var ctl = (CheckBox)control;
                if (!ctl.IsEnabled)
                {
                    ctl.Background = new SolidColorBrush(Color.FromArgb(255, 221, 221, 221));
                    return;
                }

                if (isActive)
                {
                    ctl.Background = new SolidColorBrush(Color.FromArgb(255, 128, 255, 255));
                    return;
                }

                ctl.Background = new SolidColorBrush(Color.FromArgb(255, 221, 221, 221));
            }
            else if (control is Button)
            {
                var ctl = (Button)control;
                if (!ctl.IsEnabled)
                {
                    ctl.Background = new SolidColorBrush(Color.FromArgb(255, 221, 221, 221));
                    return;
                }

                if (isActive)
                {
                    ctl.Background = new SolidColorBrush(Color.FromArgb(255, 128, 255, 255));
                    return;
                }

                ctl.Background = new SolidColorBrush(Color.FromArgb(255, 221, 221, 221));
            }
        }

        /// <summary>
        /// Radio buttons are only ever checked, check boxes toggle, and buttons run Command.Execute
        /// directly, which skips CanExecute; a button without a command raises its Click event.
        /// </summary>
        public void DoAction()
        {
            var control = Control;
            if (control == null)
            {
                return;
            }

            if (control is RadioButton)
            {
                var ctl = (RadioButton)control;
                if (!ctl.IsEnabled)
                {
                    return;
                }

                ctl.IsChecked = true;
            }
            else if (control is CheckBox)
            {
                var ctl = (CheckBox)control;
                if (!ctl.IsEnabled)
                {
                    return;
                }

                // IsChecked is bool?, so the lifted ! keeps a null state null instead of toggling
                // it.
                ctl.IsChecked = !(ctl.IsChecked);
            }
            else if (control is Button)
            {
                var ctl = (Button)control;
                if (!ctl.IsEnabled)
                {
                    return;
                }

                if (ctl.Command != null)
                {
                    // The command gets a null parameter, not the button's CommandParameter.
                    ctl.Command.Execute(null);
                }
                else
                {
                    // Click bubbles from the button, so Click handlers on the button and on its
                    // ancestors run.
                    ctl.RaiseEvent(new RoutedEventArgs(System.Windows.Controls.Primitives.ButtonBase.ClickEvent));
                }
            }
        }
    }
}
