using System;
using System.Windows.Forms;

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
