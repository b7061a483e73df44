/*
 * A text box item on a diagram sheet. Its height is derived from its scaled font size, line count
 * and border, and its width follows the aspect ratio of the laid-out TextBlock. Changes to text,
 * height, width, font family or border feed back through RefreshDimensions,
 * OnDynamicPropertyChanged and AspectRatio to keep these sizes consistent, reading the live visual
 * tree and forcing layout with UpdateLayout. Rounded width, height and font size are exposed to
 * the property grid, with width and height edits opening undo commands. Editing holds only while
 * the item is writable and selected, and entering it places the TextBox caret at the mouse
 * position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.Model.Document;
using System.Windows.Media;
using SafePLC.Core.Utilities;
using SafePLC.MVVM.ViewModel.Document.Base;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SafePLC.Core;
using System.ComponentModel;
using SafePLC.Core.UndoFw;

namespace SafePLC.MVVM.ViewModel.Document
{
    /// <summary>可视化的图形文本</summary>
    class VisualTextItemVM : VisualCanvasItemVM
    {
        #region 构造
        /// <summary>使用逻辑设备构造可视元件</summary>
        /// <param name="model">逻辑元件</param>
        /// <param name="isPreview">当图形元件被用于预览目的时此变量被置true</param>
        /// <remarks>图形元件一经创建即不可改变逻辑元件</remarks>
        public VisualTextItemVM(VisualTextItemM model, Dictionary<ICloneableObj, IObjectVM> modelToViewModelMap, bool isPreview = false)
            : base(model, modelToViewModelMap, isPreview)
        {
            // Height is fitted to the stored font size, line count and border as soon as the item
            // is built.
            RefreshDimensions();
        }

        #endregion

        #region 公共属性
        /// <summary>PropertyGrid对象由于取整和其它属性不同步的宽度</summary>
        [LocalizedCategory("IDS_Properties_Scale")]
        [LocalizedDisplayName("IDS_Properties_Width")]
        public double WidthPropertyGrid
        {
            // The grid shows the width rounded to an integer while Width keeps its exact value;
            // the Width setter re-raises this property so the two stay in step.
            get { return MathUtils.RoundToInt(Width); }
            set
            {
                // A named undo command is opened before the change so a width edit from the grid
                // is undoable as one step.
                Undo.NewUndoCommand("IDS_Undo_Change_Width");
                Width = value;
                this.RaisePropertyChanged("WidthPropertyGrid");
            }
        }

        /// <summary>PropertyGrid对象由于取整和其它属性不同步的高度</summary>
        [LocalizedCategory("IDS_Properties_Scale")]
        [LocalizedDisplayName("IDS_Properties_Height")]
        public double HeightPropertyGrid
        {
            get { return MathUtils.RoundToInt(Height); }
            set
            {
                Undo.NewUndoCommand("IDS_Undo_Change_Height");
                Height = value;
                this.RaisePropertyChanged("HeightPropertyGrid");
            }
        }


        /// <summary>字体名称</summary>
        [LocalizedCategory("IDS_Text_Content")]
        [LocalizedDisplayName("IDS_Text_Font_Family")]
        public FontFamily FontFamily
        {
            get { return ModelAsVisualTextItemM.FontFamily; }
            set
            {
                ModelAsVisualTextItemM.FontFamily = value;
                this.RaisePropertyChanged("FontFamily");
                //对齐框图的宽度和高度
                TextBlock textBlock = Content.FindVisualChildren<TextBlock>(true).FirstOrDefault(t => t.Visibility != System.Windows.Visibility.Collapsed);
                if (textBlock != null)
                {
                    // UpdateLayout forces measurement with the new font before the aspect ratio is
                    // read; for example, height 20 and ratio 3 give width 60.
                    textBlock.UpdateLayout();
                    if (Math.Abs(Width - Height * AspectRatio) > 1E-5)
                    {
                        Width = Height * AspectRatio;
                    }
                }
            }
        }


        /// <summary>字体粗体程度</summary>
        [LocalizedCategory("IDS_Text_Content")]
        [LocalizedDisplayName("IDS_Text_Font_Weight")]
        public FontWeight FontWeight
        {
            get { return ModelAsVisualTextItemM.FontWeight; }
            set
            {
                ModelAsVisualTextItemM.FontWeight = value;
                this.RaisePropertyChanged("FontWeight");
            }
        }


        /// <summary>缩放前的字体尺寸</summary>
        [LocalizedCategory("IDS_Text_Content")]
        [LocalizedDisplayName("IDS_Text_Font_Size")]
        public double ScaledFontSizePropertyGrid
        {
            // The grid shows the scaled font size rounded to one decimal.
            get { return MathUtils.RoundToDecimals(ScaledFontSize, 1); }
            set
            {
                ScaledFontSize = value;
                this.RaisePropertyChanged("ScaledFontSizePropertyGrid");
            }
        }


        /// <summary>文本颜色</summary>
        [LocalizedCategory("IDS_Text_Content")]
        [LocalizedDisplayName("IDS_Text_Text_Color")]
        public Color TextColor
        {
            get { return ModelAsVisualTextItemM.TextColor; }
            set
            {
                ModelAsVisualTextItemM.TextColor = value;
                this.RaisePropertyChanged("TextColor");
            } 
        }


        /// <summary>背景颜色</summary>
        [LocalizedCategory("IDS_Text_Content")]
        [LocalizedDisplayName("IDS_Text_Background_Color")]
        public Color BackgroundColor
        {
            get { return ModelAsVisualTextItemM.BackgroundColor; }
            set
            {
                ModelAsVisualTextItemM.BackgroundColor = value;
                this.RaisePropertyChanged("BackgroundColor");
            }
        }


        /// <summary>边框颜色</summary>
        [LocalizedCategory("IDS_Text_Content")]
        [LocalizedDisplayName("IDS_Text_Border_Color")]
        public Color BorderColor
        {
            get { return ModelAsVisualTextItemM.BorderColor; }
            set
            {
                ModelAsVisualTextItemM.BorderColor = value;
                this.RaisePropertyChanged("BorderColor");
            }
        }


        /// <summary>边框粗细</summary>
        [LocalizedCategory("IDS_Text_Content")]
        [LocalizedDisplayName("IDS_Text_Border_Thickness")]
        public double BorderThickness
        {
            get { return ModelAsVisualTextItemM.BorderThickness; }
            set {
                // Negative thickness is clamped to 0.
                if (value < 0)
                {
                    value = 0;
                }
                ModelAsVisualTextItemM.BorderThickness = value;
                // Height is ScaledFontSize × line count + 2 × thickness; for example, size 12, 2
                // lines and border 1 give 26. The 1E-5 tolerance skips setting a height that is
                // already right.
                if (Math.Abs(Height - (ScaledFontSize * GetLineCount() + 2 * value)) > 1E-5)
                {
                    Height = ScaledFontSize * GetLineCount() + 2 * value;
                }
                this.RaisePropertyChanged("BorderThickness");
            }
        }


        /// <summary>正在编辑</summary>
        public bool IsEditing
        {
            get
            {
                // Editing is reported false whenever the item cannot be written, even if the flag
                // is set.
                return _isEditing && CanWrite;
            }
            set
            {
                if (_isEditing == value)
                {
                    return;
                }
                // Entering edit mode is refused on a read-only item; leaving it is always allowed.
                if (value && !CanWrite)
                {
                    return;
                }
                _isEditing = value;
                RaisePropertyChanged("IsEditing");
                if (value)
                {
                    //设置光标在点击处
                    RequestTextCursor();
                }
                //对齐框图的宽度和高度
                double ratio = AspectRatio;
                // Width is refitted whenever the edit state changes; a NaN ratio, meaning no
                // visible TextBlock, leaves the width as it is.
                if (!double.IsNaN(ratio))
                {
                    Width = Height * ratio;
                }
            }
        }
        #region 覆写
        /// <summary>距左端的距离</summary>
        public override double AbsLeft
        {
            get { return base.AbsLeft; }
            set {
                // Writes straight to the model's absolute position and also raises the grid
                // counterpart, raising nothing when the coordinate is unchanged.
                if (ModelAsVisualElementM.VisualData.AbsPos.X != value)
                {
                    ModelAsVisualElementM.VisualData.SetAbsPosX(value);
                    this.RaisePropertyChanged("AbsLeft");
                    this.RaisePropertyChanged("LeftPropertyGrid");
                }
            }
        }


        /// <summary>距顶端的距离</summary>
        public override double AbsTop
        {
            get { return base.AbsTop; }
            set
            {
                // Same as AbsLeft but for the vertical coordinate and its grid counterpart.
                if (ModelAsVisualElementM.VisualData.AbsPos.Y != value)
                {
                    ModelAsVisualElementM.VisualData.SetAbsPosY(value);
                    this.RaisePropertyChanged("AbsTop");
                    this.RaisePropertyChanged("TopPropertyGrid");
                }
            }
        }

        /// <summary>宽度</summary>
        public override double Width
        {
            get { return base.Width; }
            set
            {
                // Raising WidthPropertyGrid here keeps the rounded grid value in step with every
                // width change, not only edits made in the grid.
                base.Width = value;
                this.RaisePropertyChanged("WidthPropertyGrid");
            }
        }


        /// <summary>高度</summary>
        public override double Height
        {
            get { return base.Height; }
            set
            {
                base.Height = value;
                this.RaisePropertyChanged("HeightPropertyGrid");
            }
        }


        /// <summary>窗口元素的Z顺序</summary>
        public override int ZIndex
        {
            get
            {
                //显示在表单其它元件之上
                return 6;
            }
        }


        /// <summary>检查重叠时使用的边框，宽高固定为1</summary>
        public override Rect BoundingBoxExpanded
        {
            get
            {
                // Only the top-left corner of the base box is kept, with a 1×1 size, so overlap
                // checks treat the text as a point at its position.
                Rect rlt = base.BoundingBoxExpanded;
                rlt.Width = rlt.Height = 1;
                return rlt;
            }
        }


        /// <summary>不对齐到栅格</summary>
        public override bool IsRoundedToGrid
        {
            get
            {
                return false;
            }
        }


        /// <summary>对象不可被覆盖</summary>
        public override bool IsOverlappable
        {
            get{return false;}
        }


        /// <summary>是否被选中，取消选中时结束编辑</summary>
        public override bool IsSelected
        {
            get
            {
                return base.IsSelected;
            }
            set
            {
                // Deselection ends editing; reselecting while still editing moves the caret to the
                // mouse.
                base.IsSelected = value;
                if (!value)
                {
                    IsEditing = false;
                }
                if (value && IsEditing)
                {
                    //选中对象文字编辑时设置光标
                    RequestTextCursor();
                }
            }
        }


        /// <summary>图标</summary>
        public override ImageSource Icon
        {
            get
            {
                return Branding.Icon_Text_16;
            }
        }


        /// <summary>可参与文档选择集的剪切，复制和删除操作</summary>
        public override bool IsDocSelSetFriendly
        {
            get { return true; }
        }

        #region IFilterable
        /// <summary>过滤参数</summary>
        public override string FilterParameter
        {
            get
            {
                // Every text item shares the filter parameter Text under the Others kind.
                return "Text";
            }
        }

        /// <summary>过滤类型</summary>
        public override FilterKind FilterKind
        {
            get { return FilterKind.Others; }
        }
        #endregion
        #endregion
        #region 私有
        /// <summary>计算宽高比</summary>
        private double AspectRatio
        {
            get
            {
                // The ratio is (text width + 2 × border) / (text height + 2 × border); for
                // example, a 100×20 TextBlock with border 5 gives 110/30 ≈ 3.67. NaN signals that
                // no visible TextBlock exists.
                TextBlock textBlock = Content.FindVisualChildren<TextBlock>(true).FirstOrDefault(t => t.Visibility != System.Windows.Visibility.Collapsed);
                //对齐框图的宽度和高度
                if (textBlock != null)
                {
                    textBlock.UpdateLayout();
                    return (textBlock.ActualWidth + 2 * BorderThickness) / (textBlock.ActualHeight + 2 * BorderThickness);

                }
                return double.NaN;
            }

        }


        /// <summary>字体尺寸</summary>
        public double FontSize
        {
            get { return ModelAsVisualTextItemM.FontSize; }
            set
            {
                // Changes smaller than 1e-5 are ignored and raise no notification.
                if (Math.Abs(ModelAsVisualTextItemM.FontSize - value) < 1e-5)
                {
                    return;
                }
                ModelAsVisualTextItemM.FontSize = value;
                this.RaisePropertyChanged("FontSize");
            }
        }


        /// <summary>缩放了的字体尺寸</summary>
        public double ScaledFontSize
        {
            get { return ModelAsVisualTextItemM.ScaledFontSize; }
            set
            {
                // The scaled size has a floor of 10; setting it refits the height and notifies
                // both the raw and the grid properties.
                value = Math.Max(value, 10);
                ModelAsVisualTextItemM.ScaledFontSize = value;
                RefreshDimensions();
                this.RaisePropertyChanged("ScaledFontSize");
                this.RaisePropertyChanged("ScaledFontSizePropertyGrid");
            }
        }
        #endregion
        #endregion

        /// <summary>使用model更方便操作的变量</summary>
        public VisualTextItemM ModelAsVisualTextItemM { get { return Model as VisualTextItemM; } }


        #region 公共方法

        #region 保护/内部方法

        /// <summary>当属性改变前要求验证</summary>
        /// <param name="propertyName">属性名</param>
        /// <param name="originalValue">原始值</param>
        /// <param name="newValue">拟改变的值</param>
        protected override void OnPropertyChanging(string propertyName, object originalValue, ref object newValue)
        {
            //限制最小值
            if (propertyName == "IDP_Width")
            {
                double val = (double)newValue;
                double orgMiniStep = val;
                if (Math.Abs(orgMiniStep - (double)newValue) > 1e-5)
                {
                    newValue = orgMiniStep;
                    return;
                }
                // A width below the dynamic property's cached minimum is raised to that minimum
                // before the change is applied.
                if ((double)newValue < ((PropertyFloat)GetDynamicProperty("IDP_Width")).MinimumCache)
                {
                    //败坏的数据 -- 环境检查会报错
                    newValue = ((PropertyFloat)GetDynamicProperty("IDP_Width")).MinimumCache;
                }
            }
            else if (propertyName == "IDP_Height")
            {
                double val = (double)newValue;
                double orgMiniStep = val;
                if (Math.Abs(orgMiniStep - (double)newValue) > 1e-5)
                {
                    newValue = orgMiniStep;
                    return;
                }
                // A height below the dynamic property's cached minimum is raised to that minimum
                // before the change is applied.
                if ((double)newValue < ((PropertyFloat)GetDynamicProperty("IDP_Height")).MinimumCache)
                {
                    //败坏的数据 -- 环境检查会报错
                    newValue = ((PropertyFloat)GetDynamicProperty("IDP_Height")).MinimumCache;
                }
            }
        }


        /// <summary>当动态属性改变时</summary>
        /// <param name="propertyName">属性名</param>
        protected override void OnDynamicPropertyChanged(string propertyName)
        {
            base.OnDynamicPropertyChanged(propertyName);

            // A width change derives the height as Width / ratio; the ratio is checked against
            // NaN, infinity and zero so the division stays finite.
            if (propertyName == "IDP_Width")
            {
                //对齐框图的宽度和高度
                if (Math.Abs(Height - Width / AspectRatio) > 1E-5 && !double.IsNaN(AspectRatio) && !double.IsInfinity(AspectRatio) && Math.Abs(AspectRatio - 0) > 1e-5)
                {
                    Height = Width / AspectRatio;
                }
            }
            else if (propertyName == "IDP_Height")
            {
                //对齐框图的宽度和高度
                ScaledFontSize = (Height - 2 * BorderThickness) / GetLineCount();
                // The font size recomputed just above (e.g. height 26, border 1, 2 lines gives 12)
                // calls RefreshDimensions, which may reset Height when the floor of 10 applies;
                // the width is then fitted to the resulting height.
                if (Math.Abs(Width - Height * AspectRatio) > 1E-5 && !double.IsNaN(AspectRatio) && !double.IsInfinity(AspectRatio) && Math.Abs(AspectRatio - 0) > 1e-5)
                {
                    Width = Height * AspectRatio;
                }

            }
            else if (propertyName == "IDP_Text")
            {
                // New text refits the height from the line count before the width is derived from
                // it.
                Height = ScaledFontSize * GetLineCount() + 2 * BorderThickness;
                // A text change refits both sides; Width is kept as it is when no TextBlock is
                // laid out.
                double ratio = AspectRatio;
                if (!double.IsNaN(ratio))
                {
                    Width = Height * ratio;
                }
                //所有一直附属文本都改变
                this.RaiseAllNamesProperties();
            }
        }

        /// <summary>获取行数</summary>
        /// <returns>行数</returns>
        private int GetLineCount()
        {
            // Lines are counted by splitting on '\n'. Null text counts as one line, and a trailing
            // newline adds an empty line, so "a\nb\n" counts 3.
            string text = this["IDP_Text"] as string;
            if (text == null)
            {
                return 1;
            }
            return text.Split('\n').Length;
        }


        /// <summary>刷新缩放</summary>
        private void RefreshDimensions()
        {
            //对齐框图的高度
            if (Math.Abs(Height - (ScaledFontSize * GetLineCount() + 2 * BorderThickness)) > 1E-5)
            {
                // Height is only set when it differs beyond the tolerance, avoiding a redundant
                // set and its notifications.
                Height = ScaledFontSize * GetLineCount() + 2 * BorderThickness;
            }
        }


        /// <summary>设置文本光标</summary>
        private void RequestTextCursor()
        {
            //计算鼠标对应行
            TextBox textBlock = Content.FindVisualChildren<TextBox>(true).FirstOrDefault();
            // The TextBox must be laid out and focused before character positions can be read from
            // the mouse point.
            if (textBlock != null)
            {
                textBlock.UpdateLayout();
                textBlock.Focus();
                Point mousePos = Mouse.GetPosition(textBlock);
                // -1 means the point is not over a character, so the caret is left where it is.
                int index = textBlock.GetCharacterIndexFromPoint(mousePos, true);
                if (index == -1)
                {
                    return;
                }
                // The caret goes before or after the hit character: if the next character's right
                // edge is nearer the mouse X than this one's, the index moves by one. At the last
                // character, the box's right edge decides whether the caret goes to the end of the
                // text.
                double right = textBlock.GetRectFromCharacterIndex(index).Right;
                int nextIndex = index + 1;
                if (nextIndex < textBlock.Text.Length)
                {
                    if (Math.Abs(textBlock.GetRectFromCharacterIndex(nextIndex).Right - mousePos.X) < Math.Abs(right - mousePos.X))
                    {
                        index = nextIndex;
                    }
                }
                else
                {
                    if (Math.Abs(textBlock.ActualWidth - mousePos.X) < Math.Abs(right - mousePos.X))
                    {
                        index = textBlock.Text.Length;
                    }
                }

                // A zero length places a caret without selecting any text.
                textBlock.SelectionStart = index;
                textBlock.SelectionLength = 0;
            }
        }
        #endregion

        #region 公共接口覆写

        /// <summary>设置可写</summary>
        /// <param name="user">要进行判断设计的用户</param>
        /// <param name="value">true可写,false只读</param>
        public override void SetCanWrite(SafePLC.Core.Utilities.UserRights.User user, bool value)
        {
            base.SetCanWrite(user, value);
            // Losing write access ends editing.
            if (!value)
            {
                this.IsEditing = false;
            }
        }


        /// <summary>当被粘贴后</summary>
        public override void OnPasted()
        {
            // A pasted copy never starts in edit mode.
            base.OnPasted();
            //脱离编辑状态
            this.IsEditing = false;
        }


        /// <summary>取得PropertyGrid描述器</summary>
        /// <returns>描述器</returns>
        public override PropertyDescriptorCollection GetStaticPropertyGridProperties()
        {
            //直接继承根对象的自己反射的特有属性
            return TypeDescriptor.GetProperties(this);
        }
        #endregion

        /// <summary>
        /// The raw edit flag; it is read through IsEditing, which also requires CanWrite.
        /// </summary>
        private bool _isEditing;
        #endregion
    }
}
