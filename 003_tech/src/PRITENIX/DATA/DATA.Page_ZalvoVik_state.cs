/*
 * Declares a product page state that adds nothing to its base, plus two short-keyed filter
 * dictionaries.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Text.Json;

namespace PRITENIX.DATA
{
    public class DATA_Page_ZalvoVik_State : DATA_Page_default_product_State, IPage_ZalvoVik_State
    {
    }

    public class FilterResult
    {
        public Dictionary<short, List<short>> OrFilters { get; set; } = new Dictionary<short, List<short>>();
        /// <summary>
        /// Both dictionaries start empty. A null value here is a third state besides true and
        /// false.
        /// </summary>
        public Dictionary<short, bool?> AndFilters { get; set; } = new Dictionary<short, bool?>();
    }
}
