using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using SafePLC.Core;
using SafePLC.Core.Configuration;
using SafePLC.Core.Observers;
using SafePLC.Core.UndoFw;
using SafePLC.Core.Utilities;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.Model.ResourceChecker;

namespace SafePLC.MVVM.ViewModel.Document.Base
{
	internal abstract partial class LogicalElementVM : ElementObjectVM, IPastableVM
	{
		#region Constructor and Methods
		/// <summary>
		/// Handle connector and according to it write value back to property (IsActive)
		/// </summary>
		/// <param name="visConnectorVM">Visual connector to handle</param>
		/// <returns>Returns corresponding logConnectorVM or null if no handle was performed.</returns>
		public LogicalConnectorVM HandleConnector(VisualConnectorVM visConnectorVM)
		{
			if (!LogicalConnectorsVM.Any()) // There is no connector to handle
			{
				return null;
			}
			else
			{
				// Only the nearest ancestor with a real target scheme counts. Connectors that are
				// not on a wiring-scheme element are ignored.
				VisualElementVM parentVisElement = visConnectorVM.GetFirstAncestorAs<VisualElementVM>(false, (visE) => visE.TargetScheme != SchemeTypeM.NotDefined);
				if (parentVisElement == null)
					return null;

				if (parentVisElement.TargetScheme != SchemeTypeM.Wiring)
					return null;

				BaseProperty logicalConnIdProp = visConnectorVM.ModelAsConnector.Property("IDP_Logical_Connector_Id");

				if (logicalConnIdProp != null)
				{
					string logConnId = logicalConnIdProp.Value as string;

					// A connector carrying a logical connector id is bound to the logical
					// connector with a matching library id. That logical connector then remembers
					// it as its wiring connector.
					if (!string.IsNullOrEmpty(logConnId))
					{
						LogicalConnectorVM logConnVM = LogicalConnectorsVM.FirstOrDefault((logConn) => logConn.LibraryId == logConnId);

						if (logConnVM != null)
						{
							logConnVM.VisualWiringConnectorVM = visConnectorVM;
							return logConnVM;
						}
						else
							return null;
					}
					else
					{
						bool hasInactiveConnectorProp = visConnectorVM.HasDynamicProperty("IDP_IsInactive");
						// For connectors without an id, the inactive flag is read only for
						// connection types outside this list. Nothing is written back and null is
						// always returned.
						if (
						visConnectorVM.ConnectionType != "Monitored" &&
						visConnectorVM.ConnectionType != "CrossCircuitCheckP1" &&
						visConnectorVM.ConnectionType != "CrossCircuitCheckP2" &&
						visConnectorVM.ConnectionType != "24V" &&
						visConnectorVM.ConnectionType != "SDBus" &&
						visConnectorVM.ConnectionType != "GND"
						)
						{
							if (hasInactiveConnectorProp)
							{
								if (hasInactiveConnectorProp)
								{
									bool isInactive = (bool)visConnectorVM["IDP_IsInactive"];
								}
							}
						}
					}
				}
				return null;
			}
		}

		/// <summary>
		/// Iterates over all visCon children (who belong to this logElVM) and invokes HandleAllConnectors method.
		/// </summary>
		public void HandleConnectors()
		{
			List<ObjectVM> allDescendants = new List<ObjectVM>();
			foreach(VisualElementVM child in this.VisualElementsVM)
				child.GetAllDescendants(allDescendants, (obj) => obj is VisualConnectorVM && obj.GetFirstAncestorAs<VisualElementVM>(false, (visE) => visE.LogicalElementVM != null).LogicalElementVM == this);

			foreach (VisualConnectorVM visCon in allDescendants.OfType<VisualConnectorVM>())
				HandleConnector(visCon);

			foreach (LogicalElementVM childLogEl in this.ChildrenVMReadOnly.OfType<LogicalElementVM>())
			{
				childLogEl.HandleConnectors();
			}
		}

		/// <summary>
		/// Attach children visual elements to sheets.
		/// </summary>
		/// <param name="preferedTargetSheetVM">The prefered target sheet VM.</param>
		public void AttachVisualChildrenToSheets(SheetVM preferedTargetSheetVM = null, bool alignToGrid = true)
		{
			DocumentVM documentVM = this.GetFirstAncestorAs<DocumentVM>();
			if (documentVM == null)
				return;

			foreach (VisualItemVM visItemVM in VisualItemsVM)
			{
				// Only items that are not yet placed are inserted. Items are aligned to the grid
				// only when insertion succeeded and alignment was requested.
				if (visItemVM.ParentVM == null)
					if (documentVM.InsertVisualChildTo(visItemVM, visItemVM.TargetScheme, preferedTargetSheetVM, this.CanPasteVisChildToFunctionalScheme()))
						if (alignToGrid)
							visItemVM.SetFinalPosition();
			}

			foreach (LogicalElementVM childLogEl in this.ChildrenVMReadOnly.OfType<LogicalElementVM>())
			{
				childLogEl.AttachVisualChildrenToSheets(preferedTargetSheetVM, alignToGrid);
			}
		}

		/// <summary>
		/// Handler function for changing name on logical connector button
		/// </summary>
		/// <param name="logicalConnectorVM">Logical connector VM on which name has changed</param>
		public void OnLogicalConnectorNameChanged(LogicalConnectorVM logicalConnectorVM)
		{
			var dynNamesToRefresh = new HashSet<string>();
			if(this.HasDynamicProperty("IDP_Group_EAA0_1_EAA0_6"))
				dynNamesToRefresh.Add("IDP_Group_EAA0_1_EAA0_6");
			if (this.HasDynamicProperty("IDP_Group_EAA0_7_EAA0_10"))
				dynNamesToRefresh.Add("IDP_Group_EAA0_7_EAA0_10");
			if (this.HasDynamicProperty("IDP_Group_EAA1_1_EAA1_2"))
				dynNamesToRefresh.Add("IDP_Group_EAA1_1_EAA1_2");
			if (this.HasDynamicProperty("IDP_Group_EAA1_1_EAA1_6"))
				dynNamesToRefresh.Add("IDP_Group_EAA1_1_EAA1_6");
			if (this.HasDynamicProperty("IDP_Group_EAA1_7_EAA1_8"))
				dynNamesToRefresh.Add("IDP_Group_EAA1_7_EAA1_8");
			if (this.HasDynamicProperty("IDP_Group_EAA1_7_EAA1_10"))
				dynNamesToRefresh.Add("IDP_Group_EAA1_7_EAA1_10");
			foreach (var dynName in dynNamesToRefresh)
			{
				if (this.ModelAsLogicalElementM.ElementData.Property(dynName) is PropertyEnumDynamicDisplayName dynProp)
				{
					string prefix = "?";
					if(this.HasDynamicProperty("IDP_LogDevAddr"))
					{
						object addrValue = this["IDP_LogDevAddr"];
						if (addrValue != null)
							prefix = addrValue.ToStringInvariant();
					}
					// The character after "EAA" or "IQQ" in the localized name is replaced by the
					// logical device address. If there is no address, "?" is used. For example,
					// with address 3, "EAA0_1" becomes "EAA3_1".
					string displayNameWithPrefix = System.Text.RegularExpressions.Regex.Replace(LocalizationMgr.GetString(dynProp.DisplayName), "EAA.", "EAA" + prefix);
					displayNameWithPrefix = System.Text.RegularExpressions.Regex.Replace(displayNameWithPrefix, "IQQ.", "IQQ" + prefix);
					dynProp.DynamicDisplayName = displayNameWithPrefix;
				}
			}
		}

		/// <summary>
		/// Handler function for executing when visual connector has changed its state.
		/// </summary>
		/// <param name="changedVisConnectorVM">Visual connector on which state has changed.</param>
		public virtual void OnVisualConnectorChangedState(VisualConnectorVM changedVisConnectorVM, ConnectionVM oldConnection)
		{
			if (changedVisConnectorVM == null)
				return;

			// If there is no parent scheme, the value 0 is cast to a scheme type.
			SchemeTypeM schemeType = changedVisConnectorVM.ParentSchemeVM?.SchemeType ?? 0;

			// To avoid multiple calling of updating function when one logEl takes part in multiple pieces of connection path.
			HashSet<LogicalElementVM> logElAlreadyCalledPropUpdate = new HashSet<LogicalElementVM>();

			// To save all real connections (on logEls) which are checked when computing propertiesValues.
			HashSet<LogicalElementVM> allLogElAffectedInConnectionChain = new HashSet<LogicalElementVM>();

			// A null old connection means the connector was just unplugged, so the changed
			// connection is the one it still references. Otherwise the old connection is the one
			// that changed.
			bool wasUnplugged = oldConnection == null;

			// ConnectionVM which has been changed (plugged or be unplugged)
			ConnectionVM changedConnection = wasUnplugged ? changedVisConnectorVM.ConnectionVM : oldConnection;

			if (changedConnection != null)
			{
				#region Compute pairs - until now
				// Elements which are connected direct or indirect through connection ConnectionVM
				LogicalElementVM oldOutElement = changedConnection.GetRealOutLogicalElement(wasUnplugged ? new VisualConnectorVM[] { changedVisConnectorVM } : null, allLogElAffectedInConnectionChain);
				LogicalElementVM newOutElement = changedConnection.GetRealOutLogicalElement(wasUnplugged ? null : new VisualConnectorVM[] { changedVisConnectorVM }, allLogElAffectedInConnectionChain);
				IEnumerable<LogicalElementVM> oldInElements = changedConnection.GetRealInLogicalElements(wasUnplugged ? new VisualConnectorVM[] { changedVisConnectorVM } : null, allLogElAffectedInConnectionChain);
				IEnumerable<LogicalElementVM> newInElements = changedConnection.GetRealInLogicalElements(wasUnplugged ? null : new VisualConnectorVM[] { changedVisConnectorVM }, allLogElAffectedInConnectionChain);
				// Components (pairs) which are real connected from the point of view of underline logical elements (LogEl)
				List<Tuple<LogicalElementVM, LogicalElementVM>> oldPairs = new List<Tuple<LogicalElementVM, LogicalElementVM>>();
				if (oldOutElement != null)
					oldPairs.AddRange(from oldInElement in oldInElements select Tuple.Create(oldOutElement, oldInElement));


				List<Tuple<LogicalElementVM, LogicalElementVM>> newPairs = new List<Tuple<LogicalElementVM, LogicalElementVM>>();
				if (newOutElement != null)
					newPairs.AddRange(from newInElement in newInElements select Tuple.Create(newOutElement, newInElement));
				#endregion

				#region Call update properties function for each pair which are connected and also disconnected
				// Iterate only through pairs that connection has been lost or through pairs that were newly created.
				IEnumerable<Tuple<LogicalElementVM, LogicalElementVM>> lostPairs = oldPairs.Where((oldPair) => !newPairs.Contains(oldPair));
				IEnumerable<Tuple<LogicalElementVM, LogicalElementVM>> newPairsOnly = newPairs.Where((newPair) => !oldPairs.Contains(newPair));

				foreach (Tuple<LogicalElementVM, LogicalElementVM> pair in lostPairs)
				{
					pair.Item1.OnRealVisualConnectionChanged(pair.Item2, false, schemeType, changedVisConnectorVM, logElAlreadyCalledPropUpdate);
					// On the functional and groups schemes both ends are notified. On other
					// schemes only the output element is notified.
					if (schemeType.Equals(SchemeTypeM.Functional) || schemeType.Equals(SchemeTypeM.Groups))
						pair.Item2.OnRealVisualConnectionChanged(pair.Item1, false, schemeType, changedVisConnectorVM, logElAlreadyCalledPropUpdate);
				}
				foreach (Tuple<LogicalElementVM, LogicalElementVM> pair in newPairsOnly)
				{
					pair.Item1.OnRealVisualConnectionChanged(pair.Item2, true, schemeType, changedVisConnectorVM, logElAlreadyCalledPropUpdate);
					if (schemeType.Equals(SchemeTypeM.Functional) || schemeType.Equals(SchemeTypeM.Groups))
						pair.Item2.OnRealVisualConnectionChanged(pair.Item1, true, schemeType, changedVisConnectorVM, logElAlreadyCalledPropUpdate);
				}
				#endregion
			}

			// Iterates over all elements which are connected to me directly as well as indirectly. Call update property functions
			if (!VisualItemUpdaterObserver.IsExecuting && (schemeType == SchemeTypeM.Functional || schemeType == SchemeTypeM.Groups || schemeType == SchemeTypeM.FastChannel))
			{
				VisualElementVM myParentVisEl = changedVisConnectorVM.ParentVisualElementVMWithLogElement;
				if (myParentVisEl != null && myParentVisEl.LogicalElementVM != null && !logElAlreadyCalledPropUpdate.Contains(myParentVisEl.LogicalElementVM))
					myParentVisEl.LogicalElementVM.UpdateLocalProperties();

				foreach (VisualElementVM connectedVisEl in changedVisConnectorVM.GetAllOppositeVisualElements())
				{
					if (connectedVisEl.LogicalElementVM != null && !logElAlreadyCalledPropUpdate.Contains(connectedVisEl.LogicalElementVM))
						connectedVisEl.LogicalElementVM.UpdateLocalProperties();
				}
				foreach (LogicalElementVM connectedLogEl in allLogElAffectedInConnectionChain.Where((e) => !logElAlreadyCalledPropUpdate.Contains(e)))
					connectedLogEl.UpdateLocalProperties();
			}

			if (IsLogTypeOf("FunctionalOutput"))
			{
				SafePLC.MVVM.ViewModel.FunctionalOutputTableVM funcOutTable = MainVM.Singleton.FunctionalOutputTableVM;

				funcOutTable.Refresh();
			}

			bool refreshState = false;
			// The state is refreshed when the connector is flagged as valid only if connected, or
			// when this element is a functional input.
			refreshState = changedVisConnectorVM.HasDynamicProperty("IDP_ValidOnlyIfConnected") && changedVisConnectorVM["IDP_ValidOnlyIfConnected"].Equals(true);
			refreshState = refreshState || IsLogTypeOf("FunctionalInput");

			if (refreshState)
				RefreshState();

			RaisePropertyChangedPublic(nameof(ConnectedElementsVM));
		}
		/// <summary>
		/// Get logical elements which are connected to me.
		/// </summary>
		/// <returns>Connected VMs as list</returns>
		public List<LogicalElementVM> GetAllConnectedLogElements()
		{
			// This assumes each linked connector's parent is a logical element. The cast throws if
			// it is not. Each neighbour is listed once.
			return LogicalConnectorsVM.Where(logC => logC.LinkedConnectorVM != null)
				.Select(logC => (LogicalElementVM)logC.LinkedConnectorVM.ParentVM).Where(p => p != null).Distinct().ToList();
		}

		/// <summary>
		/// Write parameter values of the logical item to configuration.
		/// </summary>
		/// <param name="masterDevice">Master device VM</param>
		/// <param name="configurations">Configuration manager which holds all configurations (including all logical elements)</param>
		/// <param name="callConfigurationCRCFunction">True when configuration CRC should be written to godlike element.</param>
		/// <param name="error">Error string to be filled (if any error happens while writing configuration)</param>
		public virtual void WriteToConfiguration(LogicalDeviceVM masterDevice, ConfigurationMgr configurations, bool callConfigurationCRCFunction, bool usePresetValues, ref string error)
		{
			return;
		}

		/// <summary>
		/// Writes the parameters values of items and all residual parameters and cyclic redundancy code (CRC) to the configuration internal representation.
		/// </summary>
		/// <param name="masterDevice">Master device VM</param>
		/// <param name="configurations">Configuration manager which holds all configurations (including all logical elements)</param>
		/// <param name="callConfigurationCRCFunction">True when configuration CRC should be written to godlike element.</param>
		/// <param name="error">Error string to be filled (if any error happens while writing configuration)</param>
		public void WriteToConfigurationInLogicalTree(LogicalDeviceVM masterDevice, ConfigurationMgr configurations, bool callConfigurationCRCFunction, bool usePresetValues, ref string error)
		{
			// Children are written before this element. A parent's own write therefore sees the
			// configuration of all its descendants.
			foreach (ObjectVM childObjVM in this.ChildrenVMReadOnly)
			{
				if (childObjVM is LogicalElementVM childLogElVM)
					childLogElVM.WriteToConfigurationInLogicalTree(masterDevice, configurations, callConfigurationCRCFunction, usePresetValues, ref error);
			}
			WriteToConfiguration(masterDevice, configurations, callConfigurationCRCFunction, usePresetValues, ref error);
		}

		/// <summary>
		/// Disconnect logE1 logical connectors which are connected to logE2.
		/// </summary>
		/// <param name="logElement"></param>
		public void DisconnectFrom(LogicalElementVM logElement)
		{
			// The list is copied first because disconnecting changes the links being filtered.
			LogicalConnectorsVM.Where(obj => obj.LinkedConnectorVM != null && obj.LinkedConnectorVM.ParentVM == logElement).ToList().ForEach((obj) => { obj.Disconnect(); });
		}

		/// <summary>
		/// Debug method for validation - validates me and all my (logical) children.
		/// </summary>
		public override void RefreshState(bool iterateOverChildren = true)
		{
			// When validation is off, or while this element is being deleted, the element is
			// always shown as valid.
			if (!AppInfo.SettingFile.UserSettings.IsValidationEnabled)
			{
				IsInBadState = false;
				return;
			}

			if (IsDeletingMe)
			{
				IsInBadState = false;
				return;
			}

			// Check elements requirements
			if (ModelAsLogicalElementM.Requirements != null)
			{
				foreach (LibraryRequirement requirement in ModelAsLogicalElementM.Requirements)
				{
					// A requirement that is in a bad state, or whose check returns null, marks the
					// element bad. The base check and the child checks are then skipped.
					if (ValidationUtils.IsRequirementInBadState(requirement, this) != false)
					{
						IsInBadState = true;
						return;
					}
				}
			}
			base.RefreshState(iterateOverChildren);
		}

		/// <summary>
		/// Gets resources of this (logical element). Can be returned also from logical children.
		/// </summary>
		/// <param name="masterOrComplexDev">Master to be looked in.</param>
		/// <param name="includeChildrenResources">True when any logical children resources should be returned too.</param>
		/// <returns>Enumerator of found resources.</returns>
		public IEnumerable<Tuple<LibraryResource, ObjectM>> GetMyResources(LogicalDeviceM masterOrComplexDev, bool includeChildrenResources = false)
		{
			if (ModelAsLogicalElementM.Resources != null)
			{
				foreach (LibraryResource res in ModelAsLogicalElementM.Resources)
					yield return new Tuple<LibraryResource, ObjectM>(res, this.ModelAsLogicalElementM as ObjectM);
			}
			if (includeChildrenResources)
			{
				foreach (ObjectVM childObjVM in this.ChildrenVMReadOnly)
				{
					if (childObjVM is LogicalElementVM childLogEl)
					{
						foreach (Tuple<LibraryResource, ObjectM> childRes in childLogEl.GetMyResources(masterOrComplexDev, includeChildrenResources))
							yield return childRes;
					}
				}
			}
		}
		public object GetLogicalChildAccordingInstanceId(string childInstanceId)
		{
			foreach (ElementObjectVM elObjVM in this.ChildrenVM.OfType<ElementObjectVM>())
				if (elObjVM.ModelAsElementObjectM.InstanceId == childInstanceId)
					return elObjVM;

			return null;
		}

		/// <summary>
		/// Checks element's type. Find LogicalType in child string, but not vica versa. Cant use with argument Axis or Group!!
		/// </summary>
		/// <param name="logType">Logical type which we compare with element's type</param>
		/// <returns></returns>
		public bool IsLogTypeOf(string logType)
		{
			// Any logical type that contains the argument as a substring matches. "Axis" and
			// "Group" match only exactly.
			if (InstanceLogicalType == null)
				return false;
			else if (InstanceLogicalType == logType)
				return true;
			else if (logType == "Axis" || logType == "Group")
				return false;
			else
				return InstanceLogicalType.Contains(logType);
		}

		/// <summary>
		/// Check if instance logical type is equal to any of the specified parameters.
		/// </summary>
		/// <param name="logTypes">Instance logical types</param>
		/// <returns></returns>
		public bool IsAnyLogTypeOf(params string[] logTypes)
		{
			return logTypes != null && logTypes.Any((logType) => IsLogTypeOf(logType));
		}

		#endregion

		#region RaiseEvents
		/// <summary>
		/// Happens when property is changing and value can be reassigned.
		/// </summary>
		/// <param name="propertyName">Name of the changing property</param>
		/// <param name="originalValue">Original value.</param>
		/// <param name="newValue">Refference to new value.</param>
		protected override void OnPropertyChanging(string propertyName, object originalValue, ref object newValue)
		{
			base.OnPropertyChanging(propertyName, originalValue, ref newValue);

			bool childrenChanged = false;

			LibraryElement childrenArrayProvider = ModelAsLogicalElementM.GetDefinition() as LibraryElement;
			// Count properties drive child arrays: a change of an integer value adds or removes
			// children of each matching category. The step runs only when both old and new values
			// are ints and they differ, so a null, a string or an unchanged value never touches
			// children.
			if (childrenArrayProvider != null && childrenArrayProvider.HasChildrenArrayForAssocProperty(propertyName) && newValue is int && originalValue is int && (int)newValue != (int)originalValue)
			{
				// iterate from the bottom to the top so I guess search for removal childs will be faster!!!
				foreach (ChildrenArrayCategory childrenArrayCategory in childrenArrayProvider.GetChildrenArrayForAssocProperty(propertyName).OfType<ChildrenArrayCategory>())
				{
					if ((int)newValue > (int)originalValue)
					{
						List<ObjectVM> childrenToAdd = new List<ObjectVM>();

						AddedItemToChildrenArray(this, this.ModelAsLogicalElementM, ref childrenToAdd, (int)newValue - (int)originalValue, childrenArrayCategory);
						childrenChanged = true;
					}
					else if ((int)newValue < (int)originalValue)
					{
						int newValueMinus = (int)originalValue;

						// Children are removed one per step, for example from 5 down to 2 gives
						// three deletions. Each deletion searches the children in reverse order
						// and deletes the last child whose instance id equals the category id.
						for (int i = (int)originalValue; i > (int)newValue; i--)
						{
							bool found = false;
							foreach (ObjectVM objVM in this.ChildrenVMReadOnly.Reverse())
							{
								if (objVM.Model is LogicalElementM && (objVM.Model as LogicalElementM).InstanceId == childrenArrayCategory.Id)
								{
									objVM.DoDelete();
									newValueMinus--;
									found = true;
									childrenChanged = true;

									break;
								}
							}
							// When no matching child is left to delete, the user is told, and the
							// new value is set back to the number of children actually removed so
							// far. For example, going from 5 to 2 with only one deletable child
							// leaves the value at 4.
							if (!found)
							{
								SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox("IDS_Cannot_Delete_Logical_Child");
								newValue = newValueMinus;
								break;
							}
						}
					}
				}
			}

			var informDict = new Dictionary<SafePLC.MVVM.Model.ResourceChecker.ResourceCheckerM.Resource, List<ObjectM>>();
			// if any of RequirementsVM referece the proeprty, check whether we can assign new value
			if (ModelAsLogicalElementM.Requirements != null && !IsPreview)
			{
				var requirements = ModelAsLogicalElementM.Requirements.Where(req => req.NumberPropertyId == propertyName);
				if (requirements.Any())
				{
					ResourceCheckerM resChecker, superResChecker;
					if (GetResourceCheckers(out resChecker, out superResChecker))
					{
						foreach (LibraryRequirement requirement in requirements)
						{
							// A new value that is not an int, or is zero or negative, skips the
							// resource check, so lowering a count to zero never reserves segments.
							int newPropVal = newValue is int ? (int)newValue : -1;
							if (newPropVal > 0)
							{
								ResourceCheckerM relevantChecker = requirement.CheckOnRootLogicalTree ? superResChecker : resChecker;
								if (relevantChecker != null)
								{
									ResourceCheckerM.Resource myRes = relevantChecker.GetResource(requirement.ResourceName);
									if (myRes != null)
									{
										int numPropOfThisObjWithinRes;
										int posOfThisObjWithinRes = myRes.GetPositionOfUser(this.Model, out numPropOfThisObjWithinRes);
										// The resource is rearranged only when this object already
										// uses it (position 0 or more) and its current share
										// differs from the requested count.
										if (posOfThisObjWithinRes >= 0 && numPropOfThisObjWithinRes != newPropVal)
										{
											//Prepare allowed owners
											IEnumerable<ObjectM> owners = this.GetRequirementAllowedOwners(requirement, relevantChecker);
											myRes.GetFreeSegmentsIndexes(newPropVal, this.Model, owners);
											// Space is reserved only when enough free segments
											// exist for the allowed owners. Otherwise the change
											// is rejected by putting the original value back, and
											// the user is warned.
											if (myRes.GetFreeSegmentsCount(this.Model, owners) >= newPropVal)
											{
												var information = new List<ObjectM>();
												int originalParsedValue = 0;
												if (originalValue != null)
												{
													// If the original value does not parse as an
													// integer, it counts as 0 for the space calculation.
													int.TryParse(originalValue.ToString(), out originalParsedValue);
												}
												// there should already be required space (checked through this.IsRequirementInBadState)
												if (!myRes.IsMultiUser)
													myRes.MakeSpaceForUser(posOfThisObjWithinRes, newPropVal, originalParsedValue, ref information);

												// Other users moved by the rearrangement are
												// collected here and reported after any children
												// have changed. Because this is a dictionary, adding
												// the same resource twice in one change would throw.
												informDict.Add(myRes, information);
											}
											else // insufficient ammount of resources
											{
												newValue = originalValue;
												string displayName = LocalizationMgr.GetString(((BaseProperty)GetDynamicProperty(propertyName)).DisplayName);
												string msg = LocalizationMgr.GetStringFormat("IDS_Error_Not_Possible_To_Increase_No_Resources", displayName);
												SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(msg, "IDS_Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
											}
											// device may do something iwth EAA resource on deivce (as reconnect it to default address pins)
											if (this is LogicalDeviceVM self && self.ParentDeviceVM != null)
											{
												self.ParentDeviceVM.TryReconnectTiedToLogDevAddrResources();
											}
										}
									}
								}
							}
						}
					}
				}
			}

			if (childrenChanged)
			{
				var doc = this.RootDocument;
				if (doc != null)
					doc.UpdatePropertyGrid();
			}

			// inform user
			foreach (var checkedResource in informDict.Keys)
			{
				var users = informDict[checkedResource];
				if (checkedResource.InformUnpromptedRearrangement)
				{
					List<string> strings = new List<string>();
					foreach (var user in users)
					{
						if (user.Name == null)
						{
							if (user is LogicalItemM)
								strings.Add((user as LogicalItemM).NameOrLibraryName + " " + (user as LogicalItemM).DefaultNameNumber.ToString());
						}
						else
							strings.Add(user.Name);
					}
					// Entries equal to this element's browser name are dropped, so the message
					// only lists other elements that were moved.
					strings.RemoveAll((p) => p.Equals(BrowserName)); // don't need to display myself
					if (strings.Count > 0)
						SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(LocalizationMgr.GetStringFormat("IDS_Info_UnpromptedRearrangement", string.Join(", ", strings), Environment.NewLine), "IDS_Attention", MessageBoxButton.OK, MessageBoxImage.Information);
				}
			}
		}

		/// <summary>
		/// Get requirement allowed owners. E.g. I can be connected only to my desired logical element and to my preset parent.
		/// </summary>
		/// <param name="requirement">Requirement which we are interested in.</param>
		/// <param name="resChecker">Resource checker in which we want to look at.</param>
		/// <returns>List of allowed owners of requirement.</returns>
		public IEnumerable<ObjectM> GetRequirementAllowedOwners(LibraryRequirement requirement, ResourceCheckerM resChecker)
		{
			List<ObjectM> allowedOwners = new List<ObjectM>(2);
			// The list of allowed owners may stay empty, may hold the parent model, and may hold
			// the owner of the related resource. When this element does not use that related
			// resource yet, the element itself is allowed instead.
			if (requirement.AllowConnectOnlyToParentSlot && this.ParentVM != null)
				allowedOwners.Add(this.ParentVM.Model);
			if (!string.IsNullOrEmpty(requirement.AllowConnectOnlyToSameOwnerAsRequirement))
			{
				string desiredOwnerForMyRequirement = requirement.AllowConnectOnlyToSameOwnerAsRequirement;
				ResourceCheckerM.Resource desiredOwnerResource = resChecker.GetResource(desiredOwnerForMyRequirement);
				if (desiredOwnerResource != null)
				{
					int num;
					int position = desiredOwnerResource.GetPositionOfUser(this.Model, out num);
					if (position >= 0)
					{
						allowedOwners.Add(desiredOwnerResource.GetOwnerForPosition(position));
					}
					else
						allowedOwners.Add(this.Model);
				}
			}

			return allowedOwners;
		}

		/// <summary>
		///  Happens when property is changing.
		/// </summary>
		/// <param name="propertyName">Name of the changing property.</param>
		/// <param name="originalValue">Original property value.</param>
		/// <param name="newValue">New property value.</param>
		protected override void RaisePropertyChanging(string propertyName, object originalValue, ref object newValue)
		{
			base.RaisePropertyChanging(propertyName, originalValue, ref newValue);

			// Inform my visual elements too (because they fires OnPropertyChanging events only for visual elements)
			foreach (VisualElementVM visElement in this.VisualElementsVM)
			{
				// Visual elements get the value currently held by the model as the original value,
				// and they may also change the new value.
				visElement.RaisePropertyChangingPublic(propertyName, this.ModelAsElementObjectM[propertyName], ref newValue);
			}
		}
		/// <summary>
		/// Happens when property has changed.
		/// </summary>
		/// <param name="propertyName">Name of the property changed.</param>
		public override void RaisePropertyChanged(string propertyName)
		{
			base.RaisePropertyChanged(propertyName);

			// Inform my visual elements too (because they fires OnPropertyChanged events only for visual elements) || Do not inform if IsSelected has changed (not needed)
			if (propertyName != nameof(IsSelected))
			{
				foreach (VisualElementVM visElement in this.VisualElementsVM)
					visElement.RaisePropertyChangedPublic(propertyName);
			}
		}
		/// <summary>
		/// Happens when property has changed and after RaisePropertyChanged and RaiseOnPropertyChanged. Do some additional work in derived classes.
		/// </summary>
		/// <param name="propertyName">Name of the changed property.</param>
		protected override void OnPropertyChanged(string propertyName)
		{
			// Resource properties are reloaded on selection before the base handling runs. This
			// does not happen during undo or redo.
			if (propertyName == nameof(IsSelected) && IsSelected && !UndoRoot.Current.IsUndoingOrRedoing)
			{
				ReloadResourceProperties();
			}

			base.OnPropertyChanged(propertyName);

			// During undo or redo, the device activation and notifications below are skipped.
			if (UndoRoot.Current.IsUndoingOrRedoing)
				return;

			if (propertyName == nameof(IsSelected))
			{
				// if my ParentDev is not lockedDocument, set it as active.
				if (this.IsSelected && !(this is LogicalTitleVM))
				{
					LogicalDeviceVM parentMasterOrExpansion = this.GetParentMasterOrComplexDevice();
					var doc = RootDocument;
					if (doc != null)
						doc.SetActiveDevices(parentMasterOrExpansion);
				}
			}
			else if (propertyName == nameof(ParentVM))
			{
				RaisePropertyChanged(nameof(ParentSheetOwner));
			}
			else if (propertyName == nameof(CanChangeMyProperties))
			{
				foreach (var visEl in VisualElementsVM)
					visEl.RaisePropertyChangedPublic(nameof(CanChangeMyProperties));
			}
		}
		#endregion
	}
}
