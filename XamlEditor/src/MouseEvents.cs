/*
 * Turns mouse input inside its visual parent into bubbling routed events, read-only dependency
 * properties and property-change notifications. OnVisualParentChanged hooks the parent's preview
 * mouse handlers, so input anywhere under the parent reaches mouse_Down, mouse_Up, mouse_Move and
 * mouse_Wheel first. The button handlers compare each button's state in the event args with the
 * last state seen. They raise a down or up event only for buttons that changed and update that
 * button's read-only pressed property. The move and wheel handlers store a position delta or a
 * line count, notify, re-raise the input as Move or WheelMove and mark the original handled.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.ComponentModel;
using System.Diagnostics;

namespace XamlEditor
{
    public class MouseEvents : UIElement, INotifyPropertyChanged
    {
        // ルーティングイベント
        public static readonly RoutedEvent LeftButtonDownEvent = RegsiterEvent("Left", "Down");
        public static readonly RoutedEvent LeftButtonUpEvent = RegsiterEvent("Left", "Up");
        /// <summary>
        /// Registered read-only, so only code holding this key (this class and subclasses) can set
        /// the value; others read it through IsLeftButtonDownProperty.
        /// </summary>
        protected static readonly DependencyPropertyKey IsLeftButtonDownPropertyKey =
            DependencyProperty.RegisterReadOnly("IsLeftButtonDown", typeof(bool), typeof(MouseEvents), new PropertyMetadata(false));
        public static readonly RoutedEvent RightButtonDownEvent = RegsiterEvent("Right", "Down");
        public static readonly RoutedEvent RightButtonUpEvent = RegsiterEvent("Right", "Up");
        protected static readonly DependencyPropertyKey IsRightButtonDownPropertyKey =
            DependencyProperty.RegisterReadOnly("IsRightButtonDown", typeof(bool), typeof(MouseEvents), new PropertyMetadata(false));
        public static readonly RoutedEvent MiddleButtonDownEvent = RegsiterEvent("Middle", "Down");
        public static readonly RoutedEvent MiddleButtonUpEvent = RegsiterEvent("Middle", "Up");
        protected static readonly DependencyPropertyKey IsMiddleButtonDownPropertyKey =
            DependencyProperty.RegisterReadOnly("IsMiddleButtonDown", typeof(bool), typeof(MouseEvents), new PropertyMetadata(false));
        /// <summary>
        /// Move and WheelMove are registered directly because their names do not follow the
        /// button-plus-state pattern of RegsiterEvent.
        /// </summary>
        public static readonly RoutedEvent MoveEvent = EventManager.RegisterRoutedEvent("Move", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(MouseEvents));
        public static readonly RoutedEvent WheelMoveEvent = EventManager.RegisterRoutedEvent("WheelMove", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(MouseEvents));

        /// <summary>
        /// These fields hold each read-only key's public DependencyProperty, which the
        /// IsLeftButtonDown, IsRightButtonDown and IsMiddleButtonDown getters pass to GetValue.
        /// </summary>
        public DependencyProperty IsLeftButtonDownProperty = IsLeftButtonDownPropertyKey.DependencyProperty;
        public DependencyProperty IsRightButtonDownProperty = IsRightButtonDownPropertyKey.DependencyProperty;
        public DependencyProperty IsMiddleButtonDownProperty = IsMiddleButtonDownPropertyKey.DependencyProperty;

        // プロパティ変数
        private MouseButtonState _leftButtonState;
        /// <summary>
        /// These are the last button states the handlers saw. They start as Released and are the
        /// baseline for deciding which button changed.
        /// </summary>
        private MouseButtonState _rightButtonState;
        private MouseButtonState _middleButtonState;
        /// <summary>
        /// _previousPosition and _delta back DeltaX and DeltaY. _parent is the element whose mouse
        /// events are hooked and which receives mouse capture.
        /// </summary>
        private Point _previousPosition;
        private UIElement _parent;
        private Vector _delta;
        private double _wheelDelta;

        public MouseEvents()
        {
            // Seeds the reference point with the same null reference that mouse_Move uses, so the
            // first move's delta is measured from where the pointer was at construction.
            _previousPosition = Mouse.GetPosition(null);
        }

        // マウス入力を拾うハンドラの追加
        public void AddPreviewHandler(DependencyObject element)
        {
            Mouse.AddPreviewMouseDownHandler(element, mouse_Down);
            Mouse.AddPreviewMouseUpHandler(element, mouse_Up);
            Mouse.AddPreviewMouseMoveHandler(element, mouse_Move);
            Mouse.AddPreviewMouseWheelHandler(element, mouse_Wheel);
        }

        // マウス入力を拾うハンドラの削除
        public void RemovePreviewHandler(DependencyObject element)
        {
            Mouse.RemovePreviewMouseDownHandler(element, mouse_Down);
            Mouse.RemovePreviewMouseUpHandler(element, mouse_Up);
            Mouse.RemovePreviewMouseMoveHandler(element, mouse_Move);
            Mouse.RemovePreviewMouseWheelHandler(element, mouse_Wheel);
        }

        public double DeltaX
        {
            get { return _delta.X; }
        }

        public double DeltaY
        {
            get { return _delta.Y; }
        }

        public double WheelDelta
        {
            get { return _wheelDelta; }
        }

        // ビジュアルツリー上の親が変更されたときに呼び出される
        protected override void OnVisualParentChanged(DependencyObject oldParent)
        {
            base.OnVisualParentChanged(oldParent);

            // 変更前の入力ハンドラを削除
            if (oldParent != null)
            {
                RemovePreviewHandler(oldParent);
            }

            // The explicit cast requires the visual parent to be a UIElement, since CaptureMouse
            // and ReleaseMouseCapture are later called on it.
            _parent = (UIElement)VisualTreeHelper.GetParent(this);

            // 変更後に設定された親の入力ハンドラを追加
            if (_parent != null)
            {
                AddPreviewHandler(_parent);
            }
        }

        // ボタン情報を更新し、必要に応じてイベントを送出
        private void mouse_Down(object sender, MouseEventArgs e)
        {
            Debug.Assert(!(_parent == null), "Parent null");
            // Capturing on the parent keeps up and move events arriving while the pointer is
            // outside the parent's bounds, so the release at the end of a drag is still seen.
            _parent.CaptureMouse();
            // 左クリック
            if (e.LeftButton != _leftButtonState)
            {
                // Only a changed button raises an event. Pressing left while right is held gives
                // Pressed against a stored Released for left and equal states for right, so only
                // LeftButtonDown fires. The property takes the live Mouse.LeftButton state, not
                // the args.
                SetValue(IsLeftButtonDownPropertyKey, (Mouse.LeftButton == MouseButtonState.Pressed));
                RaiseEvent(new RoutedEventArgs(LeftButtonDownEvent));
                _leftButtonState = e.LeftButton;
            }
            // 右クリック
            if (e.RightButton != _rightButtonState)
            {
                SetValue(IsRightButtonDownPropertyKey, (Mouse.RightButton == MouseButtonState.Pressed));
                RaiseEvent(new RoutedEventArgs(RightButtonDownEvent));
                _rightButtonState = e.RightButton;
            }
            // ホイールクリック
            if (e.MiddleButton != _middleButtonState)
            {
                // For the middle button the event is raised before the property is set, so
                // MiddleButtonDown handlers still read the previous IsMiddleButtonDown value,
                // unlike the left and right handlers.
                RaiseEvent(new RoutedEventArgs(MiddleButtonDownEvent));
                SetValue(IsMiddleButtonDownPropertyKey, (Mouse.MiddleButton == MouseButtonState.Pressed));
                _middleButtonState = e.MiddleButton;
            }
            e.Handled = true;
        }

        // ボタン情報を更新し、必要に応じてイベントを送出
        private void mouse_Up(object sender, MouseEventArgs e)
        {
            Debug.Assert(!(_parent == null), "Parent null");
            // Capture is released on any button up, even while another button stays pressed.
            _parent.ReleaseMouseCapture();
            // 左クリック
            if (e.LeftButton != _leftButtonState)
            {
                SetValue(IsLeftButtonDownPropertyKey, (Mouse.LeftButton == MouseButtonState.Pressed));
                RaiseEvent(new RoutedEventArgs(LeftButtonUpEvent));
                _leftButtonState = e.LeftButton;
            }
            // 右クリック
            if (e.RightButton != _rightButtonState)
            {
                SetValue(IsRightButtonDownPropertyKey, (Mouse.RightButton == MouseButtonState.Pressed));
                RaiseEvent(new RoutedEventArgs(RightButtonUpEvent));
                _rightButtonState = e.RightButton;
            }
            // ホイールクリック
            if (e.MiddleButton != _middleButtonState)
            {
                RaiseEvent(new RoutedEventArgs(MiddleButtonUpEvent));
                SetValue(IsMiddleButtonDownPropertyKey, (Mouse.MiddleButton == MouseButtonState.Pressed));
                _middleButtonState = e.MiddleButton;
            }
            e.Handled = true;
        }

        // デルタ値を更新し、イベントを送出
        private void mouse_Move(object sender, MouseEventArgs e)
        {
            var currentPosition = e.GetPosition(null);
            // Point minus Point gives a Vector, so moving from (100,50) to (103,48) makes DeltaX 3
            // and DeltaY -2. The previous point is replaced after notifying, so each delta covers
            // a single move event.
            _delta = currentPosition - _previousPosition;
            OnPropertyChanged("DeltaX");
            OnPropertyChanged("DeltaY");
            _previousPosition = currentPosition;
            // A new args object with the same device and timestamp carries the MoveEvent identity,
            // because the incoming args already belong to the preview event being routed.
            var rargs = new MouseEventArgs(e.MouseDevice, e.Timestamp);
            rargs.RoutedEvent = MoveEvent;
            RaiseEvent(rargs);
            e.Handled = true;
        }

        // デルタ値を更新し、イベントを送出
        private void mouse_Wheel(object sender, MouseWheelEventArgs e)
        {
            // Both operands are int, so the quotient truncates before it becomes a double. With
            // one line worth 120, a Delta of 240 gives 2, -120 gives -1 and 60 gives 0.
            _wheelDelta = e.Delta / Mouse.MouseWheelDeltaForOneLine;
            OnPropertyChanged("WheelDelta");
            // The re-raised args keep the raw Delta, not the line count stored in WheelDelta.
            var rargs = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
            rargs.RoutedEvent = WheelMoveEvent;
            RaiseEvent(rargs);
            e.Handled = true;
        }

        // イベント //
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        private static RoutedEvent RegsiterEvent(string button, string state)
        {
            // Names are built from button and state, so "Left" and "Down" register
            // "LeftButtonDown".
            return EventManager.RegisterRoutedEvent(button + "Button" + state, RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(MouseEvents));
        }

        #region Original EventSetter Setting
        public event RoutedEventHandler LeftButtonDown
        {
            add { AddHandler(LeftButtonDownEvent, value); }
            remove { RemoveHandler(LeftButtonDownEvent, value); }
        }
        public event RoutedEventHandler LeftButtonUp
        {
            add { AddHandler(LeftButtonUpEvent, value); }
            remove { RemoveHandler(LeftButtonUpEvent, value); }
        }
        public bool IsLeftButtonDown
        {
            get { return (bool)GetValue(IsLeftButtonDownProperty); }
        }

        public event RoutedEventHandler RightButtonDown
        {
            add { AddHandler(RightButtonDownEvent, value); }
            remove { RemoveHandler(RightButtonDownEvent, value); }
        }
        public event RoutedEventHandler RightButtonUp
        {
            add { AddHandler(RightButtonUpEvent, value); }
            remove { RemoveHandler(RightButtonUpEvent, value); }
        }
        public bool IsRightButtonDown
        {
            get { return (bool)GetValue(IsRightButtonDownProperty); }
        }

        public event RoutedEventHandler MiddleButtonDown
        {
            add { AddHandler(MiddleButtonDownEvent, value); }
            remove { RemoveHandler(MiddleButtonDownEvent, value); }
        }
        public event RoutedEventHandler MiddleButtonUp
        {
            add { AddHandler(MiddleButtonUpEvent, value); }
            remove { RemoveHandler(MiddleButtonUpEvent, value); }
        }
        public bool IsMiddleButtonDown
        {
            get { return (bool)GetValue(IsMiddleButtonDownProperty); }
        }

        public event RoutedEventHandler Move
        {
            add { AddHandler(MoveEvent, value); }
            remove { RemoveHandler(MoveEvent, value); }
        }
        /// <summary>
        /// CLR wrapper for WheelMoveEvent under the name WheelMoveMove; handlers added here are
        /// stored on this element.
        /// </summary>
        public event RoutedEventHandler WheelMoveMove
        {
            add { AddHandler(WheelMoveEvent, value); }
            remove { RemoveHandler(WheelMoveEvent, value); }
        }
        #endregion

    }
}
