using System;

namespace XamlEditor
{
    /// <summary>
    /// Declared here so that XamlEditor code binds to this delegate, not to the WPF one of the same
    /// name.
    /// </summary>
    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);

    /// <summary>
    /// Carries the selected project item. The setter is private, so handlers cannot replace it.
    /// </summary>
    public class SelectionChangedEventArgs : EventArgs
    {
        private ProjectItem m_ProjectItem = null;

        public SelectionChangedEventArgs(ProjectItem projectItem)
        {
            this.ProjectItem = projectItem;
        }

        public ProjectItem ProjectItem
        {
            get { return m_ProjectItem; }
            private set { this.m_ProjectItem = value; }
        }

    }
}
