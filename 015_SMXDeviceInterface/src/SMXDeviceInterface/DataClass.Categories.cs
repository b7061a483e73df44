/*
 * Groups device parameters into categories that appear as nodes in a WinForms tree, and defines
 * the result codes of an upload. Category builds one Element for each field in XML_FieldsWithID
 * that also exists under its XML_Category node, while PlcTimerCategory wraps the whole category
 * node in a single Element, and AchsBGCategory aggregates the Elements held in AchsBGs. A caller
 * sets XML_Category and XML_FieldsWithID, then calls LoadCategoryInfo before Reload, the counters
 * or the totals. Counts and parameter lists are gathered from each element in turn, and Reload
 * hands Device.Cfg to every element.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.Xml.XPath;

namespace SMXDeviceInterface
{
    public partial class DataClass : IDisposable
    {

        /// <summary>
        /// Values are explicit, so anything storing or comparing them as integers relies on Success
        /// being 10, not 3.
        /// </summary>
        public enum UploadState
        {
            None=0,
            /// <summary>
            /// Device Not compatible
            /// </summary>
            NotCompatible = 1,
            /// <summary>
            /// error during upload
            /// </summary>
            Error = 2,
            Success = 10
        }

        public partial class AchsBGCategory:IDisposable
        {
            /// <summary>
            /// Scans only the direct children of each element in AchsBGs and matches "Axis"
            /// case-insensitively; two elements with one Axis child each give a two-item list,
            /// built fresh on every read.
            /// </summary>
            public List<Element> TotalAxis { get{
                List<Element> AxisNodes = new List<Element>();
                foreach (Element m in AchsBGs)
                {
                    foreach (Element m1 in m.Childs)
                        if (m1.Name.ToUpper() == "Axis".ToUpper())
                            AxisNodes.Add(m1);
                }
                return AxisNodes;
            } }

            public void Reload()
            {
                foreach (Element m in AchsBGs)
                    m.Reload( Device.Cfg);
            }
            /// <summary>
            /// Counter for all parameters in this category
            /// </summary>
            /// <param name="SelectedOnly"></param>
            /// <returns></returns>
            public int ParametersCounter(bool SelectedOnly=false)
            {
                // Sums each element's own count, so elements reporting 3 and 5 give 8;
                // SelectedOnly is passed through and each element decides what counts as selected.
                int Counter = 0;
                foreach (Element m in AchsBGs)
                    Counter += m.ParametersCounter(SelectedOnly);
                return Counter;
            }
            /// <summary>
            /// List of all parameters in this category
            /// </summary>
            public List<Parameter> TotalParameters
            {
                get
                {
                    // A new list on each read, in AchsBGs order and then each element's own order,
                    // with duplicates kept.
                    List<Parameter> retval = new List<Parameter>();
                    foreach (Element m in AchsBGs)
                        retval.AddRange(m.TotalParameters);
                    return retval;
                }
            }
            /// <summary>
            /// List of all active (selected) parameters in this category (element)
            /// </summary>
            public List<Parameter> TotalActiveParameters
            {
                get
                {
                    List<Parameter> retval = new List<Parameter>();
                    foreach (Element m in AchsBGs)
                        retval.AddRange(m.TotalActiveParameters);
                    return retval;
                }
            }
            /// <summary>
            /// Update the visiblity according to the selected parameters
            /// </summary>
            public void RefreshUsedParameters()
            {
                // found becomes true if any element reports IsPMTActive, and stays true.
                bool found = false;
                foreach (Element m in AchsBGs)
                    if (m.IsPMTActive)
                        found = true;

                // Without a tree node there is nothing to style, so the method stops before
                // touching fonts.
                if (Tree_Node == null)
                    return;

                // A null NodeFont means the node inherits the tree's font, so a concrete font is
                // set first to give the style changes below a font to derive from.
                if (Tree_Node.NodeFont == null)
                    Tree_Node.NodeFont = new Font(ParentClass.DefaultTreeviewFont, FontStyle.Regular);

               

                // Bold marks a category with active parameters, but only in Export and SafePMT
                // modes; in other modes the font is left as it is.
                if (Config.FormCase == Config.ShowingCase.Export || Config.FormCase== Config.ShowingCase.SafePMT)
                {
                    if (found)
                        Tree_Node.NodeFont = new Font(Tree_Node.NodeFont, FontStyle.Bold);
                    else
                        Tree_Node.NodeFont = new Font(Tree_Node.NodeFont, FontStyle.Regular);
                    // Reassigning the same text makes the TreeView measure the label again, so a
                    // bold label is not cut short.
                    Tree_Node.Text = Tree_Node.Text;
                }
            }
        }
        /// <summary>
        /// Wraps the whole category node in a single Element instead of one Element per field.
        /// </summary>
        public class PlcTimerCategory : IDisposable
        {
            public TreeNode Tree_Node;
            public XmlNode XML_Category;
            public XmlNode XML_FieldsWithID;
            public bool Visiblity;

            public  Element TimerElement;

            DataClass ParentClass = null;
            /// <summary>
            /// 
            /// </summary>
            /// <param name="P"></param>
            public PlcTimerCategory(DataClass P) { ParentClass = P; }
            /// <summary>
            /// TimerElement exists only after LoadCategoryInfo, so it is disposed only when set.
            /// </summary>
            public void Dispose()
            {
                if(TimerElement!=null)
                    TimerElement.Dispose();
                GC.SuppressFinalize(this);
            }
            public void LoadCategoryInfo()
            {

                // Create Category node  
                Tree_Node = new TreeNode(XML_Category.Name);
                // The category name serves as the node key for lookups and as the ImageKey that
                // picks the node's icon from the tree's image list.
                Tree_Node.Name = XML_Category.Name;
                Tree_Node.ImageKey = XML_Category.Name;


                // Passes the category node itself as the element's XML, with the full field list.
                TimerElement= new Element(XML_Category, XML_FieldsWithID, null, Device.Cfg, ParentClass, XML_Category.Name, true);
                if (TimerElement != null)
                    if (TimerElement.General_flags)
                    {
                        // The element reuses the category's own node instead of adding a child
                        // node beneath it.
                        TimerElement.Tree_Node = Tree_Node;

                        // In Export and SafePMT modes the category is always shown; otherwise only
                        // when its timer element is active.
                        if (Config.FormCase == Config.ShowingCase.Export || Config.FormCase== Config.ShowingCase.SafePMT)
                            Visiblity = true;
                        else
                            Visiblity = TimerElement.IsPMTActive;

                    }
            }//end of Load CategoryInfo

            public void Reload()
            {
                // Requires LoadCategoryInfo to have run, since TimerElement is set only there.
                TimerElement.Reload (Device.Cfg);
            }
            /// <summary>
            /// 
            /// </summary>
            /// <param name="SelectedOnly"></param>
            /// <returns></returns>
            public int ParametersCounter(bool SelectedOnly = false)
            {
                // Before LoadCategoryInfo there is no element, so the count is 0.
                if (TimerElement != null)
                    return TimerElement.ParametersCounter(SelectedOnly);
                else
                    return 0;
             
            }
            public List<Parameter> TotalParameters
            {
                get
                {
                   // Like Reload, this needs TimerElement to be set by LoadCategoryInfo.
                   return    TimerElement.TotalParameters;
                }
            }//end of Total parameters
            public void RefreshUsedParameters()
            {
                bool found = TimerElement.IsPMTActive;
            }

        }
        /// <summary>
        /// Holds one Element for each field that both the field list and the category's XML node
        /// define.
        /// </summary>
        public class Category : IDisposable
        {

            public TreeNode Tree_Node;
            public XmlNode XML_Category;
            public XmlNode XML_FieldsWithID;
            public bool Visiblity;
            /// <summary>
            /// Filled only by LoadCategoryInfo; each entry's tree node is also a child of
            /// Tree_Node.
            /// </summary>
            public List<Element> Elements = new List<Element>();

            DataClass ParentClass = null;
            /// <summary>
            /// 
            /// </summary>
            /// <param name="P"></param>
            public Category(DataClass P) { ParentClass = P; }
            public void Dispose()
            {
                foreach (Element m in Elements)
                    m.Dispose();
                GC.SuppressFinalize(this);
            }
            public void LoadCategoryInfo()
            {

                // Create Category node
                if (XML_Category == null)
                    return;

                Tree_Node = new TreeNode(XML_Category.Name);
                Tree_Node.Name = XML_Category.Name;
                Tree_Node.ImageKey = XML_Category.Name;

                // Getting the fields with IDs
                foreach (XmlNode x in XML_FieldsWithID.ChildNodes)
                {
                    Element E1 = null;
                    // The XmlNode indexer returns the first child element with that name, or null,
                    // so fields that the category lacks are skipped.
                    if (XML_Category[x.Name] != null)
                        E1 = new Element(XML_Category[x.Name], x, null, Device.Cfg, ParentClass, XML_Category.Name, false);

                    // Elements whose General_flags is false are dropped and get no tree node.
                    if (E1 != null)
                        if (E1.General_flags)
                        {
                            Elements.Add(E1);
                            Tree_Node.Nodes.Add(E1.Tree_Node);
                        }
                }

                // The category becomes visible once at least one element has been accepted.
                if (Elements.Count > 0)
                    Visiblity = true;

                    foreach (Element m in Elements)
                        if (m.IsPMTActive)
                            Visiblity = true;

            }//end of Load CategoryInfo
            public void Reload()
            {
                foreach (Element m in Elements)
                    m.Reload( Device.Cfg);
            }


            /// <summary>
            /// Update the visiblity according to the selected parameters
            /// </summary>
            public void RefreshUsedParameters()
            {
                bool found = false;
                foreach (Element m in Elements)
                    found =m.IsPMTActive;
            }

            /// <summary>
            /// Counter for all parameters in this category
            /// </summary>
            /// <param name="SelectedOnly"></param>
            /// <returns></returns>
            public int ParametersCounter(bool SelectedOnly = false)
            {
                // Adds each element's count, with SelectedOnly passed through unchanged.
                int Counter = 0;
                foreach (Element m in Elements)
                    Counter += m.ParametersCounter(SelectedOnly);
                return Counter;
            }
            /// <summary>
            /// List of all parameters in this category
            /// </summary>
            public List<Parameter> TotalParameters
            {
                get
                {
                    // Builds a fresh list in Elements order and keeps whatever each element
                    // returns.
                    List<Parameter> retval = new List<Parameter>();
                    foreach (Element m in Elements)
                        retval.AddRange(m.TotalParameters);
                    return retval;
                }
            }//end of Total parameters


        }







    }
}
