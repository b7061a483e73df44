/*
 * A diagram item view model that wraps a visual item model and defers much of its identity to an
 * optional logical element view model. Icon, icon size, filter parameter, lock state, property
 * references and renaming all come from that logical element when one is present, and fall back to
 * the base class otherwise. Connection queries gather connectors, connections and connected
 * elements from the item itself and from its visual element children, removing duplicates.
 * Position finalisation wraps the base move with the shared ConnectionItemMover so attached
 * connections follow, then aligns to connectors and resolves overlaps on the sheet. Selection
 * changes outside undo/redo drive AutoSelectConnection, and drop, load and paste each register the
 * item with the root document's observer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SafePLC.MVVM.Model;
using System.Windows;
using SafePLC.MVVM.ViewModel.Document.Base;
using System.Windows.Media;
using SafePLC.Core.Utilities;
using SafePLC.Core;
using SafePLC.Core.UndoFw;
using SafePLC.MVVM.ViewModel.Browser;

namespace SafePLC.MVVM.ViewModel.Document
{
    /// <summary>基本逻辑单元</summary>
    class VisualItemVM : VisualCanvasItemVM
    {
        #region 构造

        /// <summary>使用逻辑设备构造可视元件</summary>
        /// <param name="model">逻辑元件</param>
        /// <param name="isPreview">当图形元件被用于预览目的时此变量被置true</param>
        /// <remarks>图形元件一经创建即不可改变逻辑元件</remarks>
        public VisualItemVM(VisualItemM model, Dictionary<ICloneableObj, IObjectVM> modelToViewModelMap, bool isPreview = false)
            : base(model, modelToViewModelMap, isPreview)
        {
        }
        #endregion

        #region 公共属性
        /// <summary>使用model更方便操作的变量</summary>
        public VisualItemM ModelAsVisualItem { get { return Model as VisualItemM; } }


        /// <summary>图标</summary>
        public override ImageSource Icon
        {
            get
            {
                // Items bound to a logical element show that element's icon; unbound items use the
                // base icon.
                if (LogicalElementVM != null)
                {
                    return LogicalElementVM.Icon;
                }
                return base.Icon;
            }
        }


        /// <summary>图标大小</summary>
        public override double IconSize
        {
            get
            {
                if (LogicalElementVM != null)
                {
                    return LogicalElementVM.IconSize;
                }
                // Without a logical element the icon size falls back to a fixed 16.
                return 16;
            }
        }


        #region IFilterable
        /// <summary>覆写以使连接器也知道被过滤的通知</summary>
        public override bool IsFiltered
        {
            get { return base.IsFiltered; }
            set
            {
                // The early return avoids re-notifying connectors and connections when the filter
                // state does not actually change.
                if (base.IsFiltered == value)
                {
                    return;
                }
                base.IsFiltered = value;

                // A set is used because several connectors of this item can belong to the same
                // connection; each connection is notified once, after every connector has been
                // notified.
                HashSet<ConnectionVM> conns = new HashSet<ConnectionVM>();
                foreach (VisualConnectorVM conn in this.GetAllConnectors())
                {
                    conn.RaiseIsFiltered();
                    if (conn.ConnectionVM != null)
                    {
                        conns.Add(conn.ConnectionVM);
                    }
                }
                foreach (ConnectionVM con in conns)
                {
                    con.RaiseIsFiltered();
                }

            }
        }


        /// <summary>过滤参数</summary>
        public override string FilterParameter
        {
            get
            {
                // Unbound items have no filter parameter; otherwise the logical element's instance
                // type is the value the filter matches against.
                if (LogicalElementVM == null)
                {
                    return null;
                }
                return LogicalElementVM.InstanceLogicalType;
            }
        }

        /// <summary>过滤类型</summary>
        public override FilterKind FilterKind
        {
            get { return FilterKind.Elements; }
        }
        #endregion

        #region ISelection
        /// <summary>是否对齐到栅格</summary>
        public override bool IsRoundedToGrid
        {
            get
            {
                // Grid alignment is decided by the element definition: it is on unless the
                // definition carries the NotAlignedToGrid flag.
                return !ModelAsElementObjectM.GetDefinition().IsFlag(Flags.NotAlignedToGrid);
            }
        }
        #endregion
        /// <summary>是可视对象</summary>
        public override bool IsVisualObject
        {
            get { return true; }
        }

        /// <summary>从站器件</summary>
        public List<VisualItemVM> SlaveDevices
        {
            get
            {
                // Only a logical device has slave children; any other logical element, or none at
                // all, yields an empty list.
                LogicalDeviceVM ldevice = this.LogicalElementVM as LogicalDeviceVM;
                if (ldevice != null)
                {
                    // Each slave child is mapped to its visual counterpart for the scheme type of
                    // this item's parent scheme.
                    return ldevice.SlaveChildren.Select(obj => obj.GetVisualChildForSchemeType(this.ParentSchemeVM.SchemeType)).ToList();
                }
                return new List<VisualItemVM>();
            }
        }

        /// <summary>与此器件所有相连接连接器</summary>
        public List<VisualConnectorVM> ItemConnectors
        {
            get
            {
                //返回所有的连接器
                var cons = this.GetAllConnectors().ToList();
                //包含的子元件连接器
                ChildrenVM.OfType<VisualElementVM>().ToList().ForEach(obj => cons.AddRange(obj.GetAllConnectors()));
                // Distinct removes connectors reached both through this item and through a child
                // element.
                return cons.Distinct().ToList();
            }
        }

        /// <summary>与此器件的所有连接对象</summary>
        public override List<ConnectionVM> ConnectionsVM
        {
            get
            {
                //本身连接
                var cons = base.ConnectionsVM;
                //包含的子元件连接
                ChildrenVM.OfType<VisualElementVM>().ToList().ForEach(obj => cons.AddRange(obj.ConnectionsVM));
                // Connections shared between this item and a child, or between two children,
                // appear once after Distinct.
                return cons.Distinct().ToList();
            }
        }

        /// <summary>与此元件相连接的可视设备件</summary>
        public List<VisualItemVM> ConnectedItems
        {
            get
            {
                List<VisualItemVM> rlt = new List<VisualItemVM>();

                // An element that is not itself a VisualItemVM is resolved to its parent item, so
                // a sub-element of another device maps to that device.
                foreach (var item in ConnectedElements)
                {
                    VisualItemVM conDevice = item as VisualItemVM;
                    if (conDevice == null)
                    {
                        conDevice = item.ParentVM as VisualItemVM;
                    }
                    // The Contains check keeps one entry per device when several connected
                    // elements belong to it, and elements whose parent is not a VisualItemVM are
                    // dropped.
                    if (conDevice != null && !rlt.Contains(conDevice))
                    {
                        rlt.Add(conDevice);
                    }
                }

                return rlt;
            }
        }


        /// <summary>与此元件相连接的所有可视设备件</summary>
        public override List<VisualElementVM> ConnectedElements
        {
            get
            {
                //本身连接
                var items = base.ConnectedElements;
                //包含的子元件连接
                ChildrenVM.OfType<VisualElementVM>().ToList().ForEach(obj => items.AddRange(obj.ConnectedElements));
                return items.Distinct().ToList();
            }
        }


        /// <summary>连接的主站器件</summary>
        public VisualItemVM PrimaryConnectedDevice
        {
            get
            {
                // Only non-device items report a primary device; a device always gets null.
                if (!IsDevice)
                {

                    // The first VisualItemVM in ConnectedElements order is taken; with no
                    // connected item the result is null.
                    return (VisualItemVM)ConnectedElements.FirstOrDefault(obj => obj is VisualItemVM);
                }
                return null;
            }
        }


        /// <summary>所属表单的拥有者</summary>
        public ISheetOwnerVM ParentSheetOwner
        {
            get
            {
                if (ParentSheetVM != null)
                {
                    return ParentSheetVM.Owner;
                }
                return null;
            }
        }


        /// <summary>是否已锁定</summary>
        public bool IsLocked
        {
            get
            {
                ILockableObjectVM lockable = this.LogicalElementVM as ILockableObjectVM;
                // Items whose logical element is not lockable are treated as unlocked.
                return lockable != null && lockable.IsLocked;
            }
        }


        #region 连接自动选择功能
        /// <summary>假如尚未重置或其它针对连接操作，暂时禁止自动选择连接的功能</summary>
        public static bool SuspendConnectionAutoSelection { get; set; }
        #endregion
        #endregion

        #region 公共方法
        /// <summary>当锁定状态改变</summary>
        public void OnLockedChanged()
        {
            // Notifies bindings of the new lock state and then rebuilds the context menu so it
            // matches that state.
            this.RaisePropertyChanged("IsLocked");
            UpdateContextMenu();
        }


        /// <summary>取得与此元件连接的连接</summary>
        /// <param name="secondItem">参考元件</param>
        /// <param name="inputConnection">输入连接为true, 输出连接为false,不考虑方向为null</param>
        /// <param name="signalType">信号类型</param>
        /// <returns>共同连接</returns>
        public IEnumerable<ConnectionVM> GetAllConnectionsTo(VisualItemVM secondItem, bool? inputConnection, string signalType)
        {
            List<ConnectionVM> rlt = new List<ConnectionVM>();

            // Connections are only looked for within one sheet: a missing sheet on either side, or
            // two different sheets, gives an empty result.
            if (ParentSheetVM == null || secondItem == null || secondItem.ParentSheetVM == null || ParentSheetVM != secondItem.ParentSheetVM)
            {
                return rlt;
            }

            foreach (var connector in this.GetAllConnectors().Where(conn => conn.ConnectionVM != null))
            {
                // A non-null inputConnection keeps only connectors of that direction; null accepts
                // both directions.
                if (inputConnection != null && connector.IsInput != inputConnection)
                {
                    continue;
                }
                // A null or empty signalType matches every connection type.
                if (string.IsNullOrEmpty(signalType) || connector.ConnectionType == signalType)
                {
                    var con = connector.ConnectionVM;
                    // For an input connector the connection counts when its output connector
                    // belongs to secondItem; for an output connector it counts when any of its
                    // input connectors does. For example, A's output feeding B's input is found
                    // from A with inputConnection false and from B with true.
                    if (connector.IsInput)
                    {
                        if (secondItem.GetAllConnectors().FirstOrDefault(tinyitem => tinyitem == con.OutConnectorVM) != null)
                        {
                            rlt.Add(con);
                        }
                    }
                    else
                    {
                        if (secondItem.GetAllConnectors().FirstOrDefault(tinyitem => con.InConnectorsVM.Contains(tinyitem)) != null)
                        {
                            rlt.Add(con);
                        }
                    }
                }
            }

            return rlt;
        }


        /// <summary>取得与此元件连接的连接</summary>
        /// <param name="secondItem">参考元件</param>
        /// <returns>共同连接</returns>
        public IEnumerable<ConnectionVM> GetAllConnectionsTo(VisualItemVM secondItem)
        {
            // Null direction and null signal type select every connection between the two items on
            // the same sheet.
            return GetAllConnectionsTo(secondItem, null, null);
        }


        /// <summary>此元件与secondVisCon有无相连</summary>
        /// <param name="secondVisCon">参考连接器</param>
        /// <returns>如有为true</returns>
        public bool IsAnyConnectorConnectedWith(VisualConnectorVM secondVisCon)
        {
            // Stops at the first connector of this item that IsConnectedWith reports as linked to
            // secondVisCon.
            foreach (var con in this.GetAllConnectors())
            {
                if (con.IsConnectedWith(secondVisCon))
                {
                    return true;
                }
            }
            return false;
        }


        /// <summary>覆写，优先展开自身</summary>
        /// <param name="toItem">目标项目</param>
        /// <returns>成功展开为true</returns>
        public override bool BrowserExpandTo(IBrowserItemVM toItem)
        {
            // When the target is this item's own logical element, the item itself is the
            // destination and nothing further is expanded.
            if (LogicalElementVM == toItem)
            {
                return true;
            }
            return base.BrowserExpandTo(toItem);
        }


        #region ISelection
        /// <summary>设置最终位置</summary>
        public override void SetFinalPosition(Point? pos = null)
        {
            //进行移动
            bool hasMoved = false;
            // Connection following is only started for an explicit position, and not while the
            // shared mover is already running or connection updates are suspended, so nested moves
            // do not restart the mover.
            if (pos != null && !ConnectionItemMover.Singleton.IsMoving && !ConnectionUpdtSuspender.SuspendUpdate)
            {
                hasMoved = true;
                //开始移动连接器
                List<VisualElementM> visuals = new List<VisualElementM>();
                visuals.Add(this.ModelAsVisualItem);
                // The mover is started with only this item's model, and connection positions are
                // recorded before the base class changes the position.
                ConnectionItemMover.Singleton.Start(visuals, true);
                ConnectionItemMover.Singleton.RecordPos();
            }

            base.SetFinalPosition(pos);
            //按照连接器对齐方式对齐并更新连接器的位置
            AlignPositionAccToConnectors();

            //检查是否与其它图形重叠，若是则移动
            if (ParentSheetVM != null)
            {
                // Overlap resolution can move this item again, which is why the recorded
                // connections are replayed only after it.
                ParentSheetVM.CheckOverlapping1ToAll(this);
            }

            if (hasMoved)
            {
                // Replays the recorded connection geometry against the final position and then
                // ends the move.
                ConnectionItemMover.Singleton.MoveUsingRecord();
                ConnectionItemMover.Singleton.Finish(false);
            }

            // Connector absolute positions are refreshed last, after every step that can change
            // the position.
            RefreshConnectorsAbsolutePos();
        }


        /// <summary>取得指定子项目</summary>
        /// <param name="childInstanceId">子元素</param>
        /// <returns>如有为逻辑元件</returns>
        public object GetLogicalChildAccordingInstanceId(string childInstanceId)
        {
            // Unbound items have no logical children, so the lookup yields null.
            if (this.LogicalElementVM == null)
            {
                return null;
            }
            return this.LogicalElementVM.GetLogicalChildAccordingInstanceId(childInstanceId);
        }
        #endregion

        /// <summary>自动选择连接线路</summary>
        public void AutoSelectConnection()
        {
            // The flag is static, so one switch suspends auto-selection for every item at once.
            if (SuspendConnectionAutoSelection)
            {
                return;
            }

            // Each connection attached to this item is processed on its own; a connection with
            // several connectors on this item is processed once per such connector.
            foreach (var con in (from conn in this.GetAllConnectors() where conn.ConnectionVM != null select conn.ConnectionVM))
            {
                //已被选中的分支段
                List<ConSegmentM> segs = new List<ConSegmentM>();

                //若是输出连接器
                if (con.OutConnectorVM != null && con.OutConnectorVM.ParentVisualItemVM.IsSelected)
                {
                    //连接中被选中的分支
                    foreach (var inCon in con.InConnectorsVM)
                    {
                        // A branch is a candidate only when both its output-side item and this
                        // input-side item are selected; Union merges segments shared by several
                        // branches.
                        if (inCon.ParentVisualItemVM.IsSelected)
                        {
                            //计算候选分支连接段
                            Branch br = Branch.CreateFrom(con.OutConnectorVM.ModelAsConnector, inCon.ModelAsConnector);
                            segs = segs.Union(br.Segments).ToList();
                        }
                    }
                }

                //选中候选分支
                foreach (var seg in con.ModelAsConnectionM.Segments)
                {
                    // Every segment of the connection is set: segments in a candidate branch
                    // become selected and all others are deselected, including when no branch
                    // qualifies.
                    ConItemVM conItem = con.ConItemVMOf(seg);
                    if (conItem != null)
                    {
                        conItem.IsSelected = segs.Contains(seg);
                    }
                }
            }
        }


        /// <summary>覆写，递归寻找</summary>
        public override bool RemovePropertyReference(string key)
        {
            // The item's own references are tried first; the logical element is searched only when
            // the base finds none.
            if (base.RemovePropertyReference(key))
            {
                return true;
            }
            return this.LogicalElementVM != null && this.LogicalElementVM.RemovePropertyReference(key);
        }


        /// <summary>覆写，递归寻找</summary>
        public override PropertyReferenceVM GetPropertyReference(string propertyName)
        {
            PropertyReferenceVM pref = base.GetPropertyReference(propertyName);
            // Lookup falls through to the logical element only when the item itself has no
            // reference by that name.
            if (pref == null && this.LogicalElementVM != null)
            {
                pref = this.LogicalElementVM.GetPropertyReference(propertyName);
            }
            return pref;
        }


        /// <summary>当插入图上</summary>
        public override void OnDropped()
        {
            base.OnDropped();

            // Registration with the root document's observer is repeated on drop, load and paste,
            // since each of these brings the item into a document.
            DocumentVM rdoc = this.RootDocument;
            if (rdoc != null)
            {
                rdoc.RegisterToVisualItemObserver(this);
            }
        }


        /// <summary>当加载后</summary>
        public override void OnLoaded()
        {
            base.OnLoaded();

            DocumentVM rdoc = this.RootDocument;
            if (rdoc != null)
            {
                rdoc.RegisterToVisualItemObserver(this);
            }
        }


        /// <summary>当被粘贴后</summary>
        public override void OnPasted()
        {
            base.OnPasted();

            DocumentVM rdoc = this.RootDocument;
            if (rdoc != null)
            {
                rdoc.RegisterToVisualItemObserver(this);
            }
        }
        #endregion

        #region 保护/内部方法
        /// <summary>当属性改变</summary>
        /// <param name="propertyName">属性名</param>
        protected override void OnPropertyChanged(string propertyName)
        {
            base.OnPropertyChanged(propertyName);

            // No automatic connection selection runs while the undo framework is undoing or
            // redoing.
            if (Core.UndoFw.UndoRoot.Current.IsUndoingOrRedoing)
            {
                return;
            }

            //自动选择连接线路
            if (propertyName == "IsSelected")
            {
                this.AutoSelectConnection();
            }
        }


        /// <summary>当删除后事件</summary>
        protected override void OnDeleted()
        {
            base.OnDeleted();

            //删除相应的逻辑设备，如必要
            if (LogicalElementVM != null && LogicalElementVM.ParentVM != null)
            {
                // The logical element is deleted along with the visual only when it still has a
                // parent view model.
                LogicalElementVM.DoDelete();
            }
        }


        /// <summary>对象新附加到父项目时</summary>
        protected override void OnAttachedToParent()
        {
            base.OnAttachedToParent();
            //通知逻辑设备
            if (LogicalElementVM != null)
            {
                // The logical element is told when its visual joins a sheet; OnDetached sends the
                // matching notice when it leaves.
                LogicalElementVM.OnVisualChildAttachedToSheet(this);
            }
        }


        /// <summary>当离开表单时</summary>
        /// <param name="oldParent">旧父亲变量</param>
        protected override void OnDetached(ObjectVM oldParent)
        {
            base.OnDetached(oldParent);
            //通知逻辑设备
            if (LogicalElementVM != null)
            {
                LogicalElementVM.OnVisualChildDetachedFromSheet(this);
            }
        }


        /// <summary>重命名，若有逻辑元件则重命名逻辑元件</summary>
        /// <param name="objToRename">被重命名的对象</param>
        protected override void Rename(ObjectVM objToRename)
        {
            // Renaming a bound item renames its logical element instead, and objToRename is
            // ignored in that case.
            if (LogicalElementVM != null)
            {
                //设备和变量
                base.Rename(LogicalElementVM);
            }
            else
            {
                base.Rename(objToRename);
            }
        }
        #endregion
    }
}
