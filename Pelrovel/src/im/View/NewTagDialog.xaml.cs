/*
 * Names the Tag it is given. On save, the tag gets a new Guid and the trimmed name, and is stored
 * through Service.SaveNewTag.
 */
using System;
using System.Windows;
using Pelrovel.Business;
using Pelrovel.DataAccess;
using Pelrovel.im.View.BaseContentControl;

namespace Pelrovel.im.View
{
    /// <summary>
    /// Names a new tag and saves it.
    /// </summary>
    public partial class NewTagDialog : PelrovelWindow
    {
        private Tag _tag;

        public NewTagDialog(Tag tag)
        {
            InitializeComponent();
            _tag = tag;
            tagTb.Text = tag.Name;
            tagTb.Focus();
        }

        private void SaveBtn_Click(object sender, RoutedEventArgs e)
        {
            var name = tagTb.Text.Trim();
            if (string.IsNullOrEmpty(name))
                return;

            // An empty name, or one already used by a tag, leaves the dialog open and stores
            // nothing.
            if (Service.GetTagByName(name) != null)
            {
                return;
            }

            _tag.Id = Guid.NewGuid();
            _tag.Name = name;
            Service.SaveNewTag(_tag, false);
            this.Close();
        }
    }
}
