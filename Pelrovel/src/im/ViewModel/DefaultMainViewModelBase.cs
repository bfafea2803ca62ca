/*
 * Provides a search method that always returns an empty dictionary and a refresh method that does
 * nothing.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Pelrovel.im.ViewModel
{
    public class DefaultMainViewModelBase : PelrovelViewModelBase
    {
        public override Dictionary<string, List<DataAccess.Task>> Search(string key)
        {
            return new Dictionary<string, List<DataAccess.Task>>();
        }

        public override void RefreshView()
        {
            
        }
    }
}
