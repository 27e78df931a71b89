/*
 * Shows sales statistics as a query panel above a tab control, where each tab pairs a bar chart
 * with a data grid for one statistic. Init binds five named tables of the base form's dataset to
 * binding sources, and ShowForm must run after it because it builds the grids from those sources.
 * Clicking the panel button sends the panel's type, density and date range to the server. The
 * handler then copies the five returned tables into the bound tables so the grids refresh, and
 * redraws each chart from the returned rows. The delivery tab, its chart and its grid exist only
 * when the system option opt_deliver is "true", and both ShowForm and the click handler test that
 * option.
 */
using System;
using System.Collections.Generic;
using Taldaria.Client;
using System.Windows.Forms;
using ZedGraph;
using System.Data;
using Taldaria.Comm;
using System.Drawing;

namespace Taldaria.Waimai.Client
{
    public class TrFormStat:TrForm0
    {
        TabControl _tabctl;
        TabPage _page1;
        TabPage _page2;
        /// <summary>
        /// Created only when opt_deliver is "true"; otherwise it and the delivery graph and grid
        /// stay null.
        /// </summary>
        TabPage _page3;
        TabPage _page4;
        TabPage _page5;
        PanelUp _pnlUp;
        /// <summary>
        /// One chart per tab; each update method clears and refills its pane.
        /// </summary>
        ZedGraphControl _zedGraphAmt;
        ZedGraphControl _zedGraphFood;
        ZedGraphControl _zedGraphDlv;
        ZedGraphControl _zedGraphRegion;
        ZedGraphControl _zedGraphType;
        /// <summary>
        /// Grids are docked at the bottom of their page and kept at half the page height by the
        /// Resize handlers.
        /// </summary>
        TrGrid _gridAmt;
        TrGrid _gridFood;
        TrGrid _gridDlv;
        TrGrid _gridRegion;
        TrGrid _gridType;
        /// <summary>
        /// Taken from the base form's dataset in Init; the click handler replaces their rows, and
        /// the grids show them through the binding sources.
        /// </summary>
        DataTable _tbAmt;
        DataTable _tbFood;
        DataTable _tbDlv;
        DataTable _tbRegion;
        DataTable _tbType;
        /// <summary>
        /// Wrap the tables above, with an empty second argument, and feed the grids.
        /// </summary>
        TrBindingSrc _srcAmt;
        TrBindingSrc _srcFood;
        TrBindingSrc _srcDlv;
        TrBindingSrc _srcRegion;
        TrBindingSrc _srcType;
        /// <summary>
        /// Runs the base initialisation first so DsCnt is filled, then looks up five tables by
        /// name; a name missing from DsCnt leaves its field null.
        /// </summary>
        public override void Init(System.Data.DataSet dscnt, System.Data.DataSet dsfmt)
        {
            base.Init(dscnt, dsfmt);
            _tbAmt = DsCnt.Tables["stat_amt"];
            _tbFood = DsCnt.Tables["stat_food"];
            _tbDlv = DsCnt.Tables["stat_dlv"];
            _tbRegion = DsCnt.Tables["stat_region"];
            _tbType = DsCnt.Tables["stat_type"];
            _srcAmt = new TrBindingSrc(_tbAmt, string.Empty);
            _srcFood = new TrBindingSrc(_tbFood, string.Empty);
            _srcDlv = new TrBindingSrc(_tbDlv, string.Empty);
            _srcRegion = new TrBindingSrc(_tbRegion, string.Empty);
            _srcType = new TrBindingSrc(_tbType, string.Empty);
        }
        /// <summary>
        /// Builds the layout; relies on Init having created the binding sources and on _dsFmt from
        /// the base form for the grids.
        /// </summary>
        public override void ShowForm()
        {
            _pnlUp = new PanelUp();
            _pnlUp.Init();
            // The panel's button is the only trigger that loads data into the tabs.
            _pnlUp.BtnClick += new EventHandler(_pnlUp_BtnClick);
            _pnlUp.Height = 40;
            _pnlUp.Dock = DockStyle.Top;

            _tabctl = new TabControl();
            _tabctl.Dock = DockStyle.Fill;
            this.Controls.Add(_tabctl);
            
            // The Fill tab control is added before the Top panel because WinForms docks
            // later-added controls first, so the panel takes its 40-pixel strip and the tab
            // control fills what remains; with the order reversed the tab control would run under
            // the panel.
            this.Controls.Add(_pnlUp);

            //销售额
            _page1 = new TabPage("销售额统计");
            _page2 = new TabPage("菜品统计");
            _tabctl.Controls.Add(_page1);
            _tabctl.Controls.Add(_page2);

            _zedGraphAmt = new ZedGraphControl();
            _zedGraphAmt.Dock=DockStyle.Fill;
            
            _zedGraphFood = new ZedGraphControl();
            _zedGraphFood.Dock = DockStyle.Fill;
            

            _gridAmt = new TrGrid();
            _gridAmt.Init(_srcAmt, _dsFmt);
            _gridAmt.InnerGrid.Dock = DockStyle.Bottom;
            
            _gridFood = new TrGrid();
            _gridFood.Init(_srcFood, _dsFmt);
            _gridFood.InnerGrid.Dock = DockStyle.Bottom;
            

            // Same order rule within a page: the Bottom grid is added after the Fill chart, so it
            // docks first and the chart takes the rest of the page.
            _page1.Controls.Add(_zedGraphAmt);
            _page1.Controls.Add(_gridAmt.InnerGrid);

            _page2.Controls.Add(_zedGraphFood);
            _page2.Controls.Add(_gridFood.InnerGrid);

            // The page height here is whatever it is before layout; the Resize handlers reset the
            // grid to half whenever the page changes size, e.g. a 600-pixel page gets a 300-pixel
            // grid.
            _gridAmt.InnerGrid.Height = _page1.Height / 2;
            _gridFood.InnerGrid.Height = _page2.Height / 2;

            _page1.Resize += new EventHandler(_page1_Resize);
            _page2.Resize += new EventHandler(_page2_Resize);

            // Computes axis ranges for the still-empty panes so they draw before any query has
            // run.
            _zedGraphAmt.AxisChange();
            _zedGraphFood.AxisChange();

            //送餐员统计
            if (ClientCtx.DEFAULT.PropSysInfo["opt_deliver"].Equals("true"))
            {
                // The comparison is exact, so only lowercase "true" enables this tab; the click
                // handler repeats the same test before touching the delivery table and chart.
                _page3 = new TabPage("送餐统计");
                _tabctl.Controls.Add(_page3);

                _zedGraphDlv = new ZedGraphControl();
                _zedGraphDlv.Dock = DockStyle.Fill;
                _page3.Controls.Add(_zedGraphDlv);
                _gridDlv = new TrGrid();
                _gridDlv.Init(_srcDlv, _dsFmt);
                _gridDlv.InnerGrid.Dock = DockStyle.Bottom;
                _page3.Controls.Add(_gridDlv.InnerGrid);
                _gridDlv.InnerGrid.Height = _page3.Height / 2;
                _page3.Resize += new EventHandler(_page3_Resize);
                _zedGraphDlv.AxisChange();
            }

            //区域统计
            _page4 = new TabPage("区域统计");
            _page5 = new TabPage("类别统计");
            _tabctl.Controls.Add(_page4);
            _tabctl.Controls.Add(_page5);

            _zedGraphRegion = new ZedGraphControl();
            _zedGraphRegion.Dock = DockStyle.Fill;

            _zedGraphType = new ZedGraphControl();
            _zedGraphType.Dock = DockStyle.Fill;

            _gridRegion = new TrGrid();
            _gridRegion.Init(_srcRegion, _dsFmt);
            _gridRegion.InnerGrid.Dock = DockStyle.Bottom;

            _gridType = new TrGrid();
            _gridType.Init(_srcType, _dsFmt);
            _gridType.InnerGrid.Dock = DockStyle.Bottom;

            _page4.Controls.Add(_zedGraphRegion);
            _page4.Controls.Add(_gridRegion.InnerGrid);
            _page5.Controls.Add(_zedGraphType);
            _page5.Controls.Add(_gridType.InnerGrid);

            _gridRegion.InnerGrid.Height = _page4.Height / 2;
            _gridType.InnerGrid.Height = _page5.Height / 2;
            _page4.Resize += new EventHandler(_page4_Resize);
            _page5.Resize += new EventHandler(_page5_Resize);
        }
        /// <summary>
        /// Each Resize handler keeps its grid at half its page's height using integer division,
        /// e.g. a 401-pixel page gives 200.
        /// </summary>
        void _page4_Resize(object sender, EventArgs e)
        {
            _gridRegion.InnerGrid.Height = _page4.Height / 2;
        }
        void _page5_Resize(object sender, EventArgs e)
        {
            _gridType.InnerGrid.Height = _page5.Height / 2;
        }
        /// <summary>
        /// Attached only when page 3 was created, so _gridDlv is set whenever this runs.
        /// </summary>
        void _page3_Resize(object sender, EventArgs e)
        {
            _gridDlv.InnerGrid.Height = _page3.Height / 2;
        }
        void _page2_Resize(object sender, EventArgs e)
        {
            _gridFood.InnerGrid.Height = _page2.Height / 2;
        }
        void _page1_Resize(object sender, EventArgs e)
        {
            _gridAmt.InnerGrid.Height = _page1.Height / 2;
        }
        /// <summary>
        /// Sends one request and spreads its reply across all tabs.
        /// </summary>
        void _pnlUp_BtnClick(object sender, EventArgs e)
        {
            try
            {
                // The request carries the panel's statistic type, density and begin and end dates
                // under four keys.
                TrPackage tpkg = new TrPackage("statistics", "stat");
                tpkg.addObject("type", _pnlUp.StatType);
                tpkg.addObject("dencity", _pnlUp.Dencity);
                tpkg.addObject("begin", _pnlUp.BeginDate);
                tpkg.addObject("end", _pnlUp.EndDate);
                TrPackage rpkg = ClientCtx.DEFAULT.CliComm.callTran(tpkg);
                // The reply dataset should hold the same five table names as DsCnt; the indexer
                // returns null for any name it lacks.
                DataSet rds = rpkg.TranDataSet;
                
                DataTable tbamt = rds.Tables["stat_amt"];
                DataTable tbfood = rds.Tables["stat_food"];
                DataTable tbdlv = rds.Tables["stat_dlv"];
                DataTable tbregion = rds.Tables["stat_region"];
                DataTable tbtype = rds.Tables["stat_type"];

                // Clearing, merging and accepting keeps the same bound table object, so the
                // binding source and grid see the new rows. AcceptChanges marks those rows as
                // unchanged rather than as pending additions.
                _tbAmt.Rows.Clear();
                _tbAmt.Merge(tbamt);
                _tbAmt.AcceptChanges();

                _tbFood.Rows.Clear();
                _tbFood.Merge(tbfood);
                _tbFood.AcceptChanges();

                // The charts are drawn from the reply tables, not from the local copies.
                updateAmtChart(tbamt);
                updateFoodChart(tbfood);

                //送餐统计
                if (ClientCtx.DEFAULT.PropSysInfo["opt_deliver"].Equals("true"))
                {
                    _tbDlv.Rows.Clear();
                    _tbDlv.Merge(tbdlv);
                    _tbDlv.AcceptChanges();

                    updateDlvChart(tbdlv);
                }

                //区域统计
                _tbRegion.Rows.Clear();
                _tbRegion.Merge(tbregion);
                _tbRegion.AcceptChanges();

                _tbType.Rows.Clear();
                _tbType.Merge(tbtype);
                _tbType.AcceptChanges();

                updateRegionChart(tbregion);
                updateTypeChart(tbtype);
            }
            catch (Exception ex)
            {
                // Any failure here, whether from the call, a missing table or a bad cast in the
                // chart code, ends in this message box. Tables already refreshed before the
                // failure keep their new rows.
                MessageBox.Show(ex.Message, "出错", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// Draws one yellow bar per row of tbamt, labelled with the row's name. Each row must carry
        /// a string name and a decimal amt_sum, since the casts throw on DBNull or any other type.
        /// </summary>
        public void updateAmtChart(DataTable tbamt)
        {
            GraphPane pane = _zedGraphAmt.GraphPane;
            // Clearing first stops bars from an earlier query piling up on the same pane.
            pane.CurveList.Clear();

            pane.Title.Text = "销售额直方图";
            // Exact comparison with the panel's density: only the month value switches the axis
            // title to year-month, and any other value gives month-day.
            if (_pnlUp.Dencity.Equals("月"))
            {
                pane.XAxis.Title.Text = "时间(年月)";
            }
            else
            {
                pane.XAxis.Title.Text = "时间(月日)";
            }
            pane.YAxis.Title.Text = "销售额(元)";

            List<string> names=new List<string>();
            List<double> yvals = new List<double>();
            foreach (DataRow row in tbamt.Rows)
            {
                string name = (string)row["name"];
                names.Add(name);

                double amt_sum = Convert.ToDouble((decimal)row["amt_sum"]);
                yvals.Add(amt_sum);
            }

            // With no x values and a text axis, bar i sits at position i+1 and takes names[i] as
            // its label; e.g. rows ("A", 12.5) and ("B", 30) give bars of 12.5 and 30 labelled A
            // and B.
            pane.AddBar("金额", null, yvals.ToArray(), Color.Yellow);
            pane.XAxis.Type = AxisType.Text;
            pane.XAxis.Scale.TextLabels = names.ToArray();
            // AxisChange rescales to the new data and Invalidate repaints; without them the old
            // scale and image remain on screen.
            _zedGraphAmt.AxisChange();
            _zedGraphAmt.Invalidate();
        }

        /// <summary>
        /// Two series per food name, amount in yellow and quantity in green, sharing one y axis
        /// that is titled for the sales amount.
        /// </summary>
        public void updateFoodChart(DataTable tbfood)
        {
            GraphPane pane = _zedGraphFood.GraphPane;
            pane.CurveList.Clear();

            pane.Title.Text = "菜品直方图";
            pane.XAxis.Title.Text = "菜品";
            pane.YAxis.Title.Text = "销售额(元)";

            List<string> names = new List<string>();
            List<double> yvals = new List<double>();
            List<double> yvals1 = new List<double>();
            foreach (DataRow row in tbfood.Rows)
            {
                string name = (string)row["name"];
                names.Add(name);

                double amt_sum = Convert.ToDouble((decimal)row["amt_sum"]);
                yvals.Add(amt_sum);

                double qty_sum = Convert.ToDouble((decimal)row["qty_sum"]);
                yvals1.Add(qty_sum);
            }

            pane.AddBar("金额", null, yvals.ToArray(), Color.Yellow);
            pane.AddBar("数量", null, yvals1.ToArray(), Color.Green);
            pane.XAxis.Type = AxisType.Text;
            pane.XAxis.Scale.TextLabels = names.ToArray();
            _zedGraphFood.AxisChange();
            _zedGraphFood.Invalidate();
        }

        /// <summary>
        /// Three series per deliverer name on one axis: order count, quantity and amount, from
        /// qty_sum, qty_sum1 and amt_sum. It is called only when the delivery tab exists, because
        /// _zedGraphDlv is null otherwise.
        /// </summary>
        public void updateDlvChart(DataTable tbdlv)
        {
            GraphPane pane = _zedGraphDlv.GraphPane;
            pane.CurveList.Clear();

            pane.Title.Text = "送餐直方图";

            pane.XAxis.Title.Text = "送餐员";
            pane.YAxis.Title.Text = "送餐订单数/数量/金额";

            List<string> names = new List<string>();
            List<double> qtys = new List<double>();
            List<double> qtys1 = new List<double>();
            List<double> amts = new List<double>();
            foreach (DataRow row in tbdlv.Rows)
            {
                // ToString turns a DBNull name into an empty label instead of throwing, unlike the
                // name cast in the amount and food charts.
                names.Add(row["name"].ToString());

                double qty_sum = Convert.ToDouble((decimal)row["qty_sum"]);
                qtys.Add(qty_sum);

                double qty_sum1 = Convert.ToDouble((decimal)row["qty_sum1"]);
                qtys1.Add(qty_sum1);

                double amt_sum = Convert.ToDouble((decimal)row["amt_sum"]);
                amts.Add(amt_sum);
            }

            pane.AddBar("订单数", null, qtys.ToArray(), Color.Yellow);
            pane.AddBar("数量", null, qtys1.ToArray(), Color.Green);
            pane.AddBar("金额", null, amts.ToArray(), Color.Orange);

            pane.XAxis.Type = AxisType.Text;
            pane.XAxis.Scale.TextLabels = names.ToArray();
            _zedGraphDlv.AxisChange();
            _zedGraphDlv.Invalidate();
        }
        /// <summary>
        /// Same three-series layout as the delivery chart, with one group of bars per region row.
        /// </summary>
        public void updateRegionChart(DataTable tbregion)
        {
            GraphPane pane = _zedGraphRegion.GraphPane;
            pane.CurveList.Clear();

            pane.Title.Text = "区域直方图";

            pane.XAxis.Title.Text = "区域";
            pane.YAxis.Title.Text = "订单数/数量/金额";

            List<string> names = new List<string>();
            List<double> qtys = new List<double>();
            List<double> qtys1 = new List<double>();
            List<double> amts = new List<double>();
            foreach (DataRow row in tbregion.Rows)
            {
                names.Add(row["name"].ToString());

                double qty_sum = Convert.ToDouble((decimal)row["qty_sum"]);
                qtys.Add(qty_sum);

                double qty_sum1 = Convert.ToDouble((decimal)row["qty_sum1"]);
                qtys1.Add(qty_sum1);

                double amt_sum = Convert.ToDouble((decimal)row["amt_sum"]);
                amts.Add(amt_sum);
            }

            pane.AddBar("订单数", null, qtys.ToArray(), Color.Yellow);
            pane.AddBar("数量", null, qtys1.ToArray(), Color.Green);
            pane.AddBar("金额", null, amts.ToArray(), Color.Orange);

            pane.XAxis.Type = AxisType.Text;
            pane.XAxis.Scale.TextLabels = names.ToArray();
            _zedGraphRegion.AxisChange();
            _zedGraphRegion.Invalidate();
        }

        /// <summary>
        /// Same three-series layout, with one group of bars per category row.
        /// </summary>
        public void updateTypeChart(DataTable tbtype)
        {
            GraphPane pane = _zedGraphType.GraphPane;
            pane.CurveList.Clear();

            pane.Title.Text = "类别直方图";

            pane.XAxis.Title.Text = "类别";
            pane.YAxis.Title.Text = "订单数/数量/金额";

            List<string> names = new List<string>();
            List<double> qtys = new List<double>();
            List<double> qtys1 = new List<double>();
            List<double> amts = new List<double>();
            foreach (DataRow row in tbtype.Rows)
            {
                names.Add(row["name"].ToString());

                double qty_sum = Convert.ToDouble((decimal)row["qty_sum"]);
                qtys.Add(qty_sum);

                double qty_sum1 = Convert.ToDouble((decimal)row["qty_sum1"]);
                qtys1.Add(qty_sum1);

                double amt_sum = Convert.ToDouble((decimal)row["amt_sum"]);
                amts.Add(amt_sum);
            }

            pane.AddBar("订单数", null, qtys.ToArray(), Color.Yellow);
            pane.AddBar("数量", null, qtys1.ToArray(), Color.Green);
            pane.AddBar("金额", null, amts.ToArray(), Color.Orange);

            pane.XAxis.Type = AxisType.Text;
            pane.XAxis.Scale.TextLabels = names.ToArray();
            _zedGraphType.AxisChange();
            _zedGraphType.Invalidate();
        }
        /// <summary>
        /// Commands sent to this form are ignored.
        /// </summary>
        public override void ProcCommand(TrCommand cmd)
        {
        }
    }
}
