using System;
using System.Data;
using System.Windows.Forms;
using Taldaria.Misc;

namespace Taldaria.Client
{
    /// <summary>
    /// A BindingSource that removes rows only while _allowRemove is set and tells its grids
    /// when they may be edited.
    /// </summary>
    public class TrBindingSrc : BindingSource
    {
        public bool _allowRemove;
        public bool _allowEdit;
        private bool _readOnly = true;
        private bool _freeEdit;

        public event EventHandler EditModeChanged;

        public TrBindingSrc(object dataSource, string member)
            : base(dataSource, member)
        {
        }

        public bool ReadOnly
        {
            get { return _readOnly; }
            set { _readOnly = value; OnEditModeChanged(); }
        }

        public bool FreeEdit
        {
            get { return _freeEdit; }
            set { _freeEdit = value; OnEditModeChanged(); }
        }

        public bool Editable
        {
            get { return _freeEdit || _allowEdit || !_readOnly; }
        }

        /// <summary>
        /// Mono's DataView keeps the row of AddNew pending past EndEdit and its grid shows it
        /// twice, so the new row, with typed defaults, goes straight into the table and becomes
        /// the current one.
        /// </summary>
        public override object AddNew()
        {
            DataView view = List as DataView;
            if (view == null)
            {
                return base.AddNew();
            }
            DataRow row = view.Table.NewRow();
            DataFuns.InitDataRow(row);
            view.Table.Rows.Add(row);
            for (int i = 0; i < view.Count; i++)
            {
                if (view[i].Row == row)
                {
                    Position = i;
                    return view[i];
                }
            }
            return null;
        }

        public override bool AllowRemove
        {
            get { return _allowRemove && base.AllowRemove; }
        }

        private void OnEditModeChanged()
        {
            if (EditModeChanged != null)
            {
                EditModeChanged(this, EventArgs.Empty);
            }
        }
    }
}
