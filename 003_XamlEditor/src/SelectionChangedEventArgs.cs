using System;

namespace XamlEditor
{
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
