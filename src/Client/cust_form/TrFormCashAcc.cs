/*
 * Handles the cashier-account form's hand-over, take-over, receipt and payment buttons. Each reads
 * the selected account row, collects input in a modal dialog and passes the entered fields to
 * commitProcEx as a keyed dictionary. Nothing is committed when no row is selected or the dialog
 * is not confirmed with OK. Setting the default runs the base procedure and then a refresh
 * command, and any other function goes straight to the base class.
 */
using System.Data;
using System.Windows.Forms;
using System.Collections.Generic;
using Taldaria.Misc;


namespace Taldaria.Waimai.Client.cust_form
{
    [Desc("出纳账功能代码")]
    public class TrFormCashAcc : Taldaria.Client.TrForm3
    {

        [Desc("处理交出、接收、存取款功能按钮")]
        public override void procProc()
        {

            // CurrentFun holds the key of the pressed function, and both hand-over keys share one
            // branch, so they behave identically.
            switch (CurrentFun)
            {
                case "hand_over":  //交出
                case "hand_over1": //交出
                    {
                        Taldaria.Client.TrBindingSrc bs = BindingSrcs[MainTable];
                        if (bs.Current == null)
                            return;
                        // The binding source's current item is a DataRowView, whose Row supplies
                        // the balance, acc_code and acc_name columns used to fill the dialog.
                        DataRow r = ((DataRowView)bs.Current).Row;
                        FormCashHand f = new FormCashHand();
                        f.Text = "出纳账交出";
                        f.LableAmt = "交出金额";
                        // The whole current balance is offered as the amount; the cast expects the
                        // column to hold a decimal.
                        f.Amount = (decimal)r["balance"];
                        f.AccCode = (string)r["acc_code"];
                        f.AccName = (string)r["acc_name"];
                        f.DefaultVisi = false ; //交出时不显示
                        if (f.ShowDialog() != DialogResult.OK)
                            return;
                        // Only the remark is sent, since the default-account option is hidden in
                        // this dialog.
                        var o = new Dictionary<string, object>() { { "remark", f.Remark } };
                        commitProcEx(o);
                        break;
                    }
                case "take_over": //接收
                    {
                        Taldaria.Client.TrBindingSrc bs = BindingSrcs[MainTable];
                        if (bs.Current == null)
                            return;
                        DataRow r = ((DataRowView)bs.Current).Row;
                        FormCashHand f = new FormCashHand();
                        f.Text = "出纳账接收";
                        f.LableAmt = "接收金额";
                        f.Amount = (decimal)r["balance"];
                        f.AccCode = (string)r["acc_code"];
                        f.AccName = (string)r["acc_name"];
                        if (f.ShowDialog() != DialogResult.OK)
                            return;
                        // Unlike hand-over, take-over also sends the receiver's choice of making
                        // this the default account, under the key default.
                        var o = new Dictionary<string, object>()
                        {
                            { "remark", f.Remark }, { "default", f.DefaultAcc}
                        };
                        commitProcEx(o);
                        break;
                    }
                case "receive": //收款
                    {
                        Taldaria.Client.TrBindingSrc bs = BindingSrcs[MainTable];
                        if (bs.Current == null)
                            return;
                        DataRow r = ((DataRowView)bs.Current).Row;
                        // No amount is prefilled for a receipt, so the user enters it and it is
                        // sent under amt with the remark.
                        FormRecvPay f = new FormRecvPay();
                        f.Text = "收款";
                        f.AccCode = (string)r["acc_code"];
                        f.AccName = (string)r["acc_name"];
                        if (f.ShowDialog() != DialogResult.OK)
                            return;
                        var o = new Dictionary<string, object>()
                        {
                            { "remark", f.Remark }, { "amt", f.Amount}
                        };
                        commitProcEx(o);
                        break;
                    }
                case "pay": //付款
                    {
                        Taldaria.Client.TrBindingSrc bs = BindingSrcs[MainTable];
                        if (bs.Current == null)
                            return;
                        DataRow r = ((DataRowView)bs.Current).Row;
                        // Payment builds the same dialog and the same remark and amt keys as
                        // receipt, differing only in caption.
                        FormRecvPay f = new FormRecvPay();
                        f.Text = "付款";
                        f.AccCode = (string)r["acc_code"];
                        f.AccName = (string)r["acc_name"];
                        if (f.ShowDialog() != DialogResult.OK)
                            return;
                        var o = new Dictionary<string, object>()
                        {
                            { "remark", f.Remark }, { "amt", f.Amount}
                        };
                        commitProcEx(o);
                        break;
                    }
                case "default"://设默认
                    base.procProc();
                    // The refresh command runs only after the base procedure has applied the
                    // default setting.
                    ProcCommand(new Taldaria.Client.TrCommand(this, "refresh", "refresh"));
                    break;
                default:
                    base.procProc();
                    break;

            }
        }
    }
}
