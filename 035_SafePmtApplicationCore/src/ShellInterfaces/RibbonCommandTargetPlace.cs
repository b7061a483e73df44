/*
 * Names the ribbon page and group a command goes into. Each key is its title with every space
 * replaced by an underscore, so "Pmt File" gives "Pmt_File"; a null title makes the key getter
 * throw.
 */
namespace SafePmt.Application.Core.ShellInterfaces
{
    using System;
    using SafePlc.Common.Localization.Manager;

    public class RibbonCommandTargetPlace : IRibbonCommandTargetPlace
    {
        #region Constructors

        public RibbonCommandTargetPlace(string page, string group)
        {
            PageTitle = page;
            GroupTitle = group;
        }

        #endregion

        public string PageKey => this.PageTitle.Replace(" ", "_");
        
        public string PageTitle { get; }
        
        public string GroupKey => this.GroupTitle.Replace(" ", "_");
        
        public string GroupTitle { get; }
    }
}
