using System;
using System.Drawing;
using System.Windows.Forms;

namespace Taldaria.Waimai.Client
{
    /// <summary>
    /// 统计条件：统计类型、日/月、起止日期和查询按钮。
    /// </summary>
    public class PanelUp : Panel
    {
        private ComboBox _cmbType = new ComboBox();
        private RadioButton _rdoDay = new RadioButton();
        private RadioButton _rdoMonth = new RadioButton();
        private DateTimePicker _dtBegin = new DateTimePicker();
        private DateTimePicker _dtEnd = new DateTimePicker();

        public event EventHandler BtnClick;

        public string StatType
        {
            get { return _cmbType.Text; }
        }

        /// <summary>
        /// "日" 或 "月"
        /// </summary>
        public string Dencity
        {
            get { return _rdoMonth.Checked ? "月" : "日"; }
        }

        public DateTime BeginDate
        {
            get { return _dtBegin.Value.Date; }
        }

        public DateTime EndDate
        {
            get { return _dtEnd.Value.Date; }
        }

        public void Init()
        {
            Label lblType = new Label();
            lblType.Text = "统计类型";
            lblType.SetBounds(8, 12, 60, 20);
            _cmbType.DropDownStyle = ComboBoxStyle.DropDownList;
            _cmbType.Items.Add("销售统计");
            _cmbType.SelectedIndex = 0;
            _cmbType.SetBounds(70, 8, 100, 24);
            _rdoDay.Text = "日";
            _rdoDay.Checked = true;
            _rdoDay.SetBounds(180, 8, 40, 24);
            _rdoMonth.Text = "月";
            _rdoMonth.SetBounds(222, 8, 40, 24);
            Label lblBegin = new Label();
            lblBegin.Text = "开始日期";
            lblBegin.SetBounds(270, 12, 60, 20);
            _dtBegin.Format = DateTimePickerFormat.Short;
            _dtBegin.Value = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
            _dtBegin.SetBounds(332, 8, 110, 24);
            Label lblEnd = new Label();
            lblEnd.Text = "结束日期";
            lblEnd.SetBounds(450, 12, 60, 20);
            _dtEnd.Format = DateTimePickerFormat.Short;
            _dtEnd.Value = DateTime.Today;
            _dtEnd.SetBounds(512, 8, 110, 24);
            Button btn = new Button();
            btn.Text = "查询";
            btn.SetBounds(632, 6, 75, 28);
            btn.Click += new EventHandler(btn_Click);
            Controls.AddRange(new Control[] { lblType, _cmbType, _rdoDay, _rdoMonth, lblBegin, _dtBegin, lblEnd, _dtEnd, btn });
        }

        private void btn_Click(object sender, EventArgs e)
        {
            if (BtnClick != null)
            {
                BtnClick(this, e);
            }
        }
    }
}
