/*
 * Edits the list of quick-entry phrases. The editable Guides collection starts as a copy of the
 * cached guides. The add, remove, import and export commands change only that collection and never
 * touch storage. The cached list is also kept in _origGuides as a baseline, and Save compares
 * Guides against it to decide which entries to create, update or delete through Service. Refresh
 * re-reads that baseline from the cache and rebuilds Guides from it. The fifty-entry and
 * fifty-character limits live in AddCommand, which the import path reuses.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Text.RegularExpressions;
using System.Windows.Input;

using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Command;

using Pelrovel.Business;
using Pelrovel.DataAccess;
using Pelrovel.im.Application.Messages.InboxMessages;
using Pelrovel.im.View;
using Pelrovel.im.ViewModel;
using Pelrovel.im.Application;
using Microsoft.Win32;
using System.Text;

namespace Pelrovel.im.Application.ViewModel.Setting
{
    public class GuideViewModel : ViewModelBase
    {
        /// <summary>
        /// Baseline snapshot of the cached guides. Save treats any entry left unmatched in it as
        /// deleted.
        /// </summary>
        private List<Guide> _origGuides;

        public List<Guide> OrigGuides
        {
            get
            {
                return _origGuides;
            }
        }

        /// <summary>
        /// 输入方向列表
        /// </summary>
        public ObservableCollection<Guide> Guides
        {
            get;
            set;
        }

        /// <summary>
        /// A new command object is built on every get. Checks run in order: full list, then an
        /// exact, case-sensitive duplicate of Content, then truncation to fifty characters. The
        /// duplicate test sees the title before truncation.
        /// </summary>
        public ICommand AddCommand
        {
            get
            {
                return new RelayCommand<string>((title) => 
                { 
                    if (Guides.Count >= 50)
                    {
                        return;
                    }
                    if (Guides.Any(p => p.Content == title))
                    {
                        return;
                    }

                    if (title.Length > 50)
                    {
                        title = title.Substring(0, 50);
                    }

                    Guides.Add(new Pelrovel.DataAccess.Guide() 
                    { 
                        Content = title
                    });
                });
            }
        }

        public ICommand RemodeCommand
        {
            get
            {
                return new RelayCommand<Guide>((guide) => 
                {
                    Guides.Remove(guide);                        
                });
            }
        }

        public ICommand ImportCommand
        {
            get
            {
                return new RelayCommand<String>((path) =>
                {
                    FileInfo importFile = new FileInfo(path);
                    long fileSize = importFile.Length;
                    // Integer division: 102,399 bytes gives 99 and is accepted, while 102,400
                    // gives 100 and is refused, so files of 100 KB or more are rejected.
                    if(fileSize / 1024 >= 100)
                    {
                        Alert.Show(AlertType.Error, App.Message("ImportFileError"));
                        return;
                    }
                    // Encoding.Default is the system's ANSI code page, not UTF-8.
                    StreamReader m_streamReader = new StreamReader(path, System.Text.Encoding.Default);
                    string str = m_streamReader.ReadToEnd();
                    m_streamReader.Close();
                    if (str != null)
                    {
                        // Only CRLF separates lines. One trailing CRLF is dropped first, so it adds
                        // no empty last element to count toward the fifty-line limit.
                        var strs = Regex.Split(str.EndsWith("\r\n") ? str.Substring(0, str.Length - 2) : str, "\r\n");
                        // Validation happens before Guides.Clear, so a rejected file leaves the
                        // current list intact.
                        if (strs.Count() > 50 || strs.Where(p => p.Length > 50).Count() > 0)
                        {
                            Alert.Show(AlertType.Error, App.Message("ImportFileError"));
                            return;
                        }
                        Guides.Clear();
                        foreach (string each in strs)
                        {
                            // Blank lines are skipped. AddCommand then drops duplicates and stops
                            // at fifty entries.
                            if (!string.IsNullOrWhiteSpace(each))
                            {
                                AddCommand.Execute(each);
                            }
                        }
                    }
                });
            }
        }

        public ICommand ExportCommand
        {
            get
            {
                return new RelayCommand<string>((path) =>
                {
                    StringBuilder builder = new StringBuilder();
                    foreach(var each in Guides)
                    {
                        // AppendLine ends each entry with Environment.NewLine, which is CRLF on
                        // Windows, the separator ImportCommand splits on.
                        builder.AppendLine(each.Content);
                    }
                    using (var writer = new StreamWriter(path))
                    {
                        writer.Write(builder.ToString());  
                    }                    
                });
            }
        }

        /// <summary>
        /// Re-reads the baseline and rebuilds Guides from it, so prompts that arrived by sync are
        /// listed; unsaved edits are dropped.
        /// </summary>
        public void Refresh()
        {
            _origGuides = MainViewModel.PelrovelCache.AllGuides;
            Guides.Clear();
            _origGuides.ForEach(Guides.Add);
        }      

        public GuideViewModel()
        {
            _origGuides = MainViewModel.PelrovelCache.AllGuides;
            // A separate collection built from the cached list, so adding or removing here leaves
            // _origGuides unchanged.
            Guides = new ObservableCollection<Guide>(MainViewModel.PelrovelCache.AllGuides);
        }

        public void Save()
        {
            // Starts with every original and strikes out those still present; whatever remains is
            // deleted. Example: originals A(u1) and B(u2), with Guides holding A(u1) and a new C,
            // gives toBeAdd C and toBeRemove B.
            var toBeRemove = new List<Guide>(_origGuides);

            var toBeAdd = new List<Guide>();
            var toBeUpdate = new List<Guide>();
            foreach (var each in Guides)
            {
                // No UUID means the entry was created in this session and has never been stored.
                if(string.IsNullOrWhiteSpace(each.UUID))
                {
                    toBeAdd.Add(each);
                }
                else
                {
                    // Matching is by Content against any original, not by UUID.
                    if (!_origGuides.Any(p => p.Content == each.Content))
                    {
                        toBeUpdate.Add(each);
                    }
                    else
                    {
                        toBeRemove.RemoveAll(p => p.UUID == each.UUID);
                    }
                }
            }
            if(toBeAdd.Count() > 0)
            {
                // New entries get positions starting one past the largest Pos in Guides; a maximum
                // of 4 starts them at 5.
                Service.SaveGuides(toBeAdd, Guides.Count() == 0 ? 0 : Guides.Max(p => p.Pos) + 1);
            }
            if(toBeRemove.Count() > 0)
            {
                Service.DeleteGuides(toBeRemove);
            }
            if(toBeUpdate.Count() > 0)
            {
                Service.UpdateGuides(toBeUpdate);
            }
            // The cache reload and refresh messages follow only adds or removals; an update alone
            // sends nothing.
            if(toBeAdd.Count() > 0 || toBeRemove.Count() > 0)
            {
                MainViewModel.PelrovelCache.RegetGuides();
                Messenger.Default.Send(new GuideRefreshMessage());
                Messenger.Default.Send(new Ralvinia.Resources.Messages.ResetCurrentTheme());
            }           
        }
    }
}
