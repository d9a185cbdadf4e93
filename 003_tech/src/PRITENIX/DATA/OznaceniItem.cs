/*
 * Wraps deserialized JSON records in string-based view objects. Each constructor copies its fields
 * from the matching *JSON object and turns null strings into empty strings, so the properties hold
 * no nulls right after construction. PouzitiItem also turns its two numeric flags into the text
 * "Ano" or "Ne", and gives every instance its own Guid. OznaceniItem's constructor leaves
 * PouzitiItems unassigned; OznaceniPouzitiJoin fills it when it groups usage rows under a label.
 * MergedPouzitiItem is a plain holder with no construction logic.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.ConstrainedExecution;

namespace PRITENIX.DATA
{
    public class OznaceniItem : INotifyPropertyChanged
    {

        private const bool _suppressNotify = false;

        public OznaceniItem(OznaceniItemJSON item)
        {
            // Each field is coalesced to "", but the public setters still accept null, so later
            // code cannot assume non-null values.
            MDB_OZNACENI_KEYPRIPRAVEK = item.MDB_OZNACENI_KEYPRIPRAVEK ?? "";
            MDB_OZNACENI_NAZPRIPRU = item.MDB_OZNACENI_NAZPRIPRU ?? "";
            MDB_OZNACENI_PLODINA = item.MDB_OZNACENI_PLODINA ?? "";
            MDB_OZNACENI_OP1 = item.MDB_OZNACENI_OP1 ?? "";
            MDB_OZNACENI_OP2 = item.MDB_OZNACENI_OP2 ?? "";
            MDB_OZNACENI_POVRCH = item.MDB_OZNACENI_POVRCH ?? "";
            MDB_OZNACENI_SVAH1 = item.MDB_OZNACENI_SVAH1 ?? "";
            MDB_OZNACENI_SVAH2 = item.MDB_OZNACENI_SVAH2 ?? "";
            MDB_OZNACENI_OKRAJ1 = item.MDB_OZNACENI_OKRAJ1 ?? "";
            MDB_OZNACENI_OKRAJ2 = item.MDB_OZNACENI_OKRAJ2 ?? "";
            MDB_OZNACENI_VCELY = item.MDB_OZNACENI_VCELY ?? "";
            MDB_OZNACENI_POZEMEK = item.MDB_OZNACENI_POZEMEK ?? "";
        }


        public string MDB_OZNACENI_KEYPRIPRAVEK { get; set; }
        public string MDB_OZNACENI_NAZPRIPRU { get; set; }
        public string MDB_OZNACENI_PLODINA { get; set; }
        public string MDB_OZNACENI_OP1 { get; set; }
        public string MDB_OZNACENI_OP2 { get; set; }
        public string MDB_OZNACENI_POVRCH { get; set; }
        public string MDB_OZNACENI_SVAH1 { get; set; }
        public string MDB_OZNACENI_SVAH2 { get; set; }
        public string MDB_OZNACENI_OKRAJ1 { get; set; }
        public string MDB_OZNACENI_OKRAJ2 { get; set; }
        public string MDB_OZNACENI_VCELY { get; set; }
        public string MDB_OZNACENI_POZEMEK { get; set; }

        /// <summary>
        /// This stays null after construction and is only set by whoever groups rows, such as
        /// OznaceniPouzitiJoin.Build, which assigns a new collection to every group it returns.
        /// </summary>
        public ObservableCollection<PouzitiItem> PouzitiItems { get; set; }


        public event PropertyChangedEventHandler? PropertyChanged;
        private void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    public class MergedPouzitiItem
    {
        /// <summary>
        /// This holds a list of product keys where PouzitiItem holds a single key. It has no
        /// initializer, so it is null until assigned.
        /// </summary>
        public List<string> LIST_MDB_Sortiment_KeyPripravek { get; set; }
        public string MDB_Pouziti_Plodina { get; set; }
        public string MDB_Pouziti_SkodCin { get; set; }
        public string MDB_Pouziti_Davkovani { get; set; }
        public string MDB_Pouziti_OchrLh { get; set; }
        public string MDB_Pouziti_LetApl { get; set; }
        public string MDB_Pouziti_Moreni { get; set; }
        public string MDB_Pouziti_PocetAplikaci { get; set; }
        public string MDB_Pouziti_Poznamka { get; set; }
    }
    public class PouzitiItem : INotifyPropertyChanged
    {
        private const bool _suppressNotify = false;


        /// <summary>
        /// A new Guid is drawn for every instance, so two items built from identical JSON still get
        /// different IDs.
        /// </summary>
        public Guid ID { get; set; } = Guid.NewGuid();

        public PouzitiItem(PouzitiItemJSON item)
        {
            MDB_Sortiment_KeyPripravek = item.MDB_Sortiment_KeyPripravek ?? "";
            MDB_Pouziti_NazPriprU = item.MDB_Pouziti_NazPriprU ?? "";

            MDB_Pouziti_Plodina = item.MDB_Pouziti_Plodina ?? "";
            MDB_Pouziti_SkodCin = item.MDB_Pouziti_SkodCin ?? "";
            MDB_Pouziti_Davkovani = item.MDB_Pouziti_Davkovani ?? "";
            MDB_Pouziti_OchrLh = item.MDB_Pouziti_OchrLh ?? "";
            // Only the value 1 gives "Ano"; 0, 2 or any other value gives "Ne".
            MDB_Pouziti_LetApl = item.MDB_Pouziti_LetApl == 1 ? "Ano" : "Ne";
            // A null Moreni becomes 0 first, so a missing value reads as "Ne"; for example null ->
            // 0 -> "Ne" and 1 -> "Ano".
            MDB_Pouziti_Moreni = (item.MDB_Pouziti_Moreni ?? 0) == 1 ? "Ano" : "Ne";
            MDB_Pouziti_PocetAplikaci = item.MDB_Pouziti_PocetAplikaci ?? "";
            MDB_Pouziti_Poznamka = item.MDB_Pouziti_Poznamka ?? "";





        }


        public string MDB_Sortiment_KeyPripravek { get; set; }
        public string MDB_Pouziti_NazPriprU { get; set; }
        public string MDB_Pouziti_Plodina { get; set; }
        public string MDB_Pouziti_SkodCin { get; set; }
        public string MDB_Pouziti_Davkovani { get; set; }
        public string MDB_Pouziti_OchrLh { get; set; }
        public string MDB_Pouziti_LetApl { get; set; }
        public string MDB_Pouziti_Moreni { get; set; }
        public string MDB_Pouziti_PocetAplikaci { get; set; }
        public string MDB_Pouziti_Poznamka { get; set; }


        public event PropertyChangedEventHandler? PropertyChanged;
        private void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

    }
}
