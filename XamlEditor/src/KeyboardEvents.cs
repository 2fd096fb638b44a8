/*
 * Turns W and Q key presses inside its visual parent into routed events and property-change
 * notifications. OnVisualParentChanged hooks the parent's preview key handlers, so keys pressed
 * anywhere under that parent reach keyboard_KeyDown and keyboard_KeyUp first. Those handlers
 * update a per-key flag, raise the matching bubbling event from this element and notify listeners.
 * IsWKeyDown and IsQKeyDown do not read those flags; they query the keyboard device directly.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.ComponentModel;

namespace XamlEditor
{
    public class KeyboardEvents : UIElement, INotifyPropertyChanged
    {
        // ルーティングイベント
        public static readonly RoutedEvent WKeyDownEvent = RegsiterKey(Key.W, "Down");
        public static readonly RoutedEvent WKeyUpEvent = RegsiterKey(Key.W, "Up");
        public static readonly RoutedEvent QKeyDownEvent = RegsiterKey(Key.Q, "Down");
        public static readonly RoutedEvent QKeyUpEvent = RegsiterKey(Key.Q, "Up");
        /// <summary>
        /// The static constructor adds only the two down events to this list; static field
        /// initializers run in textual order before the static constructor body, so both events are
        /// already registered when they are added.
        /// </summary>
        public static readonly IList<RoutedEvent> Keys = new List<RoutedEvent>();
        // プロパティ変数
        private bool _isWKeyDown = false;
        /// <summary>
        /// These flags remember that a key is already down, so auto-repeated KeyDown messages raise
        /// the down event only once until the key is released.
        /// </summary>
        private bool _isQKeyDown = false;

        // ルーティングイベント登録メソッド
        private static RoutedEvent RegsiterKey(Key key, string name)
        {
            // The name joins the key's enum name with the suffix, so Key.W with "Down" registers
            // "WKeyDown"; RaiseKeyDownEvent builds its property name from this.
            return EventManager.RegisterRoutedEvent(key + "Key" + name, RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(KeyboardEvents));
        }

        public event RoutedEventHandler WKeyDown
        {
            add { AddHandler(WKeyDownEvent, value); }
            remove { RemoveHandler(WKeyDownEvent, value); }
        }

        public event RoutedEventHandler WKeyUp
        {
            add { AddHandler(WKeyUpEvent, value); }
            remove { RemoveHandler(WKeyUpEvent, value); }
        }

        public event RoutedEventHandler QKeyDown
        {
            add { AddHandler(QKeyDownEvent, value); }
            remove { RemoveHandler(QKeyDownEvent, value); }
        }

        public event RoutedEventHandler QKeyUp
        {
            add { AddHandler(QKeyUpEvent, value); }
            remove { RemoveHandler(QKeyUpEvent, value); }
        }

        static KeyboardEvents()
        {
            Keys.Add(WKeyDownEvent);
            Keys.Add(QKeyDownEvent);
        }

        // キー入力を拾うハンドラの追加
        public void AddPreviewHandler(DependencyObject element)
        {
            // Preview handlers on the parent run before the parent's descendants see the key,
            // which lets this element claim W and Q first.
            Keyboard.AddPreviewKeyDownHandler(element, keyboard_KeyDown);
            Keyboard.AddPreviewKeyUpHandler(element, keyboard_KeyUp);
        }

        // キー入力を拾うハンドラの削除
        public void RemovePreviewHandler(DependencyObject element)
        {
            Keyboard.RemovePreviewKeyDownHandler(element, keyboard_KeyDown);
            Keyboard.RemovePreviewKeyUpHandler(element, keyboard_KeyUp);
        }

        public bool IsWKeyDown
        {
            // Reads live device state rather than _isWKeyDown, so the value holds even for a key
            // pressed before the handlers were attached.
            get { return Keyboard.IsKeyDown(Key.W); }
        }

        public bool IsQKeyDown
        {
            get { return Keyboard.IsKeyDown(Key.Q); }
        }

        // ビジュアルツリー上の親が変更されたときに呼び出される
        protected override void OnVisualParentChanged(DependencyObject oldParent)
        {
            base.OnVisualParentChanged(oldParent);

            // 変更前の入力ハンドラを削除
            if (oldParent != null)
            {
                // Unhooking the old parent first keeps a moved element from reacting to keys in
                // two containers.
                RemovePreviewHandler(oldParent);
            }

            DependencyObject parent = VisualTreeHelper.GetParent(this);

            // 変更後に設定された親の入力ハンドラを追加
            if (parent != null)
            {
                AddPreviewHandler(parent);
            }
        }

        // イベントを送出
        private void RaiseKeyDownEvent(ref bool isDown, RoutedEvent e)
        {
            // The notified name is "Is" plus the event name, so WKeyDownEvent gives "IsWKeyDown".
            if (!isDown)
            {
                isDown = true;
                RaiseEvent(new RoutedEventArgs(e));
                OnPropertyChanged("Is" + e.Name);
            }
        }
        // イベントを送出
        private void RaiseKeyUpEvent(ref bool isDown, RoutedEvent e)
        {
            // There is no guard here, so every release raises the up event even if no down was
            // seen.
            isDown = false;
            RaiseEvent(new RoutedEventArgs(e));
            // A release changes the key-down property: "WKeyUp" gives "IsWKeyDown".
            OnPropertyChanged("Is" + e.Name.Replace("KeyUp", "KeyDown"));
        }

        private void keyboard_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.W:
                    RaiseKeyDownEvent(ref _isWKeyDown, WKeyDownEvent);
                    break;
                case Key.Q:
                    RaiseKeyDownEvent(ref _isQKeyDown, QKeyDownEvent);
                    break;
                default:
                    // Other keys return before Handled is set, so they keep routing untouched.
                    return;
            }
            e.Handled = true;
        }

        private void keyboard_KeyUp(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.W:
                    RaiseKeyUpEvent(ref _isWKeyDown, WKeyUpEvent);
                    break;
                case Key.Q:
                    RaiseKeyUpEvent(ref _isQKeyDown, QKeyUpEvent);
                    break;
                default:
                    return;
            }
            e.Handled = true;
        }

        // イベント //
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
