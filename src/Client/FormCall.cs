using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace Taldaria.Waimai.Client
{
    /// <summary>
    /// 来电窗口：号码、客户、地址和时间；按钮新建外卖订单，或列出该客户当天的订单。
    /// </summary>
    public class FormCall : Form
    {
        /// <summary>
        /// 新建订单返回 Yes，客户订单返回 No。
        /// </summary>
        public FormCall(DataRow called)
        {
            Text = "来电";
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(380, 200);
            TableLayoutPanel pnl = new TableLayoutPanel();
            pnl.Dock = DockStyle.Fill;
            pnl.ColumnCount = 2;
            pnl.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 80));
            pnl.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            addLine(pnl, "来电号码", called["phone"]);
            addLine(pnl, "客户", called["cust_name"]);
            addLine(pnl, "地址", called["address"]);
            addLine(pnl, "时间", ((DateTime)called["call_time"]).ToString("yyyy-MM-dd HH:mm:ss"));

            FlowLayoutPanel pnlBtn = new FlowLayoutPanel();
            pnlBtn.Dock = DockStyle.Bottom;
            pnlBtn.Height = 40;
            Button btnNew = new Button();
            btnNew.Text = "新建订单";
            btnNew.Width = 110;
            btnNew.DialogResult = DialogResult.Yes;
            Button btnOrders = new Button();
            btnOrders.Text = "客户订单";
            btnOrders.Width = 110;
            btnOrders.Enabled = called["cust_id"] is int && (int)called["cust_id"] > 0;
            btnOrders.DialogResult = DialogResult.No;
            Button btnClose = new Button();
            btnClose.Text = "关闭";
            btnClose.DialogResult = DialogResult.Cancel;
            pnlBtn.Controls.AddRange(new Control[] { btnNew, btnOrders, btnClose });
            Controls.Add(pnl);
            Controls.Add(pnlBtn);
        }

        private static void addLine(TableLayoutPanel pnl, string caption, object value)
        {
            pnl.Controls.Add(OrderOutForm.crtLable1(caption));
            Label lbl = new Label();
            lbl.Text = value.ToString();
            lbl.Dock = DockStyle.Fill;
            lbl.TextAlign = ContentAlignment.MiddleLeft;
            pnl.Controls.Add(lbl);
        }
    }
}
