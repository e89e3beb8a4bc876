/*
 * Lets an operator pick a department and rewrite product VAT in a SQL Server database, either
 * moving that department's products to the 9% rate or moving products outside it from 9% to 24%.
 * On load it reads the connection string from an INI file beside the executable, and one batched
 * query fills the department list and the schema version number dbVer. Each button asks for
 * confirmation, shows the spinner and runs the update through a delegate on a pool thread. The
 * callback marshals the result back to the UI thread, which reports it and closes the form. dbVer
 * must be loaded before any update, because it picks the SQL script and gates the 24% action.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Windows.Forms;
using CalveRio.Utils;
using System.IO;
using System.Data.SqlClient;

namespace BrabeRen
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Read from the INI in MainForm_Load. It is empty when the key is missing, and then
        /// opening the connection in GetDeps throws, so the form closes.
        /// </summary>
        private string connectionString;
        
        /// <summary>
        /// Config file reader, created in the constructor and read once in MainForm_Load.
        /// </summary>
        private static Ini MainConfig;
        /// <summary>
        /// Schema version set by GetDeps; it stays 0 when the version query returns no row. A value
        /// at or below 148 selects GetCommand148 and blocks button3.
        /// </summary>
        private int dbVer ;

        /// <summary>
        /// Data source for the combo box. Index 0 is a placeholder with Id 0, which both button
        /// handlers treat as no selection.
        /// </summary>
        List<Department> depList;

        #region UI
        private CalveRio.Controls.LoadingCircle loadingCircle1;
        private BorderCombobox borderCombobox1;
        private Label label3;
        private Label labelAlte;
        private Button button3;
        #endregion

        public MainForm()
        {
            InitializeComponent();

            MainConfig = new Ini(Path.Combine(Application.StartupPath, "CalveRio.ini"));
        }

        /// <summary>
        /// Rebuilds depList and reads dbVer from one batched query. If anything throws, it shows
        /// the error and returns false, and MainForm_Load then closes the form.
        /// </summary>
        private bool GetDeps()
        {
            try
            {
                depList = new List<Department>();
                depList.Add(new Department() 
                { 
                    Id=0,
                    name = "--alegeti un departament--"
                });

                using (SqlConnection sqlcon = new SqlConnection(connectionString))
                {
                    using (SqlCommand cmd = sqlcon.CreateCommand())
                    {
                        // The batch yields two result sets: departments sorted by name, then a
                        // single dbVer column. The version is MAX(BuildVersion) when
                        // dbo.DatabaseVersion exists; otherwise it is the last three characters of
                        // currentVersion on the newest TDatabaseVersion row, so '2.0.153' gives
                        // 153.
                        cmd.CommandText = @"SELECT id,name FROM TDepartment ORDER BY name;
DECLARE @dbVer int
IF  EXISTS (SELECT * FROM sys.objects WHERE object_id = OBJECT_ID(N'[dbo].[DatabaseVersion]') AND type in (N'U'))
BEGIN
	SELECT @dbVer =MAX(BuildVersion)  FROM DataBaseVersion
END
ELSE
BEGIN
	SELECT @dbVer = convert(int,right(currentVersion,3) )
	FROM TDatabaseVersion
	WHERE lastUpdateDate =(SELECT MAX(lastUpdateDate) 
	FROM TDatabaseVersion)
END
SELECT @dbVer AS dbVer";
                        sqlcon.Open();
                        using (SqlDataReader reader = cmd.ExecuteReader())
                        {
                            // Rows are appended after the placeholder, so the name order from the
                            // query is kept below it.
                            while (reader.Read())
                            {
                                depList.Add(new Department()
                                {
                                    Id = Convert.ToInt32(reader[0]),
                                    name = reader.GetString(1)
                                });
                            }
                            // The statements that only assign @dbVer return no result set, so
                            // NextResult lands on SELECT @dbVer. A NULL version makes GetInt32
                            // throw, which is reported through the catch below.
                            reader.NextResult();
                            if (reader.Read())
                            {
                                dbVer = reader.GetInt32(0);
                            }
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Eroare baza de date\r\n" + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Runs after the constructor has created MainConfig. The connection string must be set
        /// before GetDeps opens a connection.
        /// </summary>
        private void MainForm_Load(object sender, EventArgs e)
        {
            connectionString = MainConfig.GetValue("Database", "ConnectionString", String.Empty);

            if (!GetDeps())
            {
                // This is the form passed to Application.Run, so closing it here ends the program.
                this.Close();
                return;
            }

            // DisplayMember and ValueMember are set before DataSource so the binding uses them
            // from the start; SelectedValue then yields the chosen Department's Id.
            borderCombobox1.DisplayMember = "name";
            borderCombobox1.ValueMember = "Id";
            borderCombobox1.DataSource = depList;
            labelAlte.Text = "Versiune baza de date:"+ dbVer.ToString();
        }

        private void button1_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Moves the chosen department's products to 9%. A null SelectedValue and the placeholder's
        /// Id 0 both count as no choice.
        /// </summary>
        private void button2_Click(object sender, EventArgs e)
        {
            if (borderCombobox1.SelectedValue == null || (int)borderCombobox1.SelectedValue == 0)
            {
                MessageBox.Show("Alegeti va rog un departament","CalveRio",MessageBoxButtons.OK,MessageBoxIcon.Hand);
                return;
            }
            int depId = (int)borderCombobox1.SelectedValue;
            string depName = borderCombobox1.Text;
            if (MessageBox.Show(string.Format("Acesta comanda modifica cota de TVA in 9%\r\npentru toate produsele din departamentul '{0}'.\r\nAcesta operatiune este ireversibila.\r\n\r\nSunteti sigur ca vreti sa continuati?",depName), "CalveRio", MessageBoxButtons.YesNo,MessageBoxIcon.Question) != System.Windows.Forms.DialogResult.Yes)
            {
                return;
            }

            // BeginInvoke runs UpdateTva on a thread-pool thread so the UI keeps responding. The
            // delegate itself is passed as the state object so UpdateTvaCallback can call
            // EndInvoke on it.
            Func<int, ErrorMesage> asyncDelegate = new Func<int, ErrorMesage>(UpdateTva);
            loadingCircle1.Visible = true;
            loadingCircle1.Active = true;
            asyncDelegate.BeginInvoke(depId, new AsyncCallback(UpdateTvaCallback), asyncDelegate);
        }

        /// <summary>
        /// Moves products outside the chosen department that currently use the 9% rate to 24%, and
        /// writes price-change history. It is refused when dbVer is 148 or lower, and only
        /// GetComandR153 serves this action.
        /// </summary>
        private void button3_Click(object sender, EventArgs e)
        {
            if (dbVer <=148)
            {
                MessageBox.Show("Acesta optiune nu este valabila pentru versiuni mai mic de 148", "CalveRio", MessageBoxButtons.OK,MessageBoxIcon.Hand);
                return;
            }

            if (borderCombobox1.SelectedValue == null || (int)borderCombobox1.SelectedValue == 0)
            {
                MessageBox.Show("Alegeti va rog un departament", "CalveRio", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }

            int depId = (int)borderCombobox1.SelectedValue;
            string depName = borderCombobox1.Text;
            if (MessageBox.Show(string.Format("Acesta comanda modifica cota de TVA in 24%\r\npentru toate produsele care nu sunt departamentul '{0}' si au cota de tva alta decat 24%.\r\nAcesta operatiune este ireversibila.\r\n\r\nSunteti sigur ca vreti sa continuati?", depName),
                "CalveRio", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != System.Windows.Forms.DialogResult.Yes)
            {
                return;
            }

            Func<int, ErrorMesage> asyncDelegate = new Func<int, ErrorMesage>(UpdateTvaRectif);
            loadingCircle1.Visible = true;
            loadingCircle1.Active = true;
            asyncDelegate.BeginInvoke(depId, new AsyncCallback(UpdateTvaCallback), asyncDelegate);
        }

        /// <summary>
        /// Runs on the pool thread. Any exception is caught and returned inside ErrorMesage instead
        /// of being thrown, so EndInvoke in the callback gets a result rather than an exception.
        /// </summary>
        private ErrorMesage UpdateTvaRectif(int depId)
        {
            try
            {
                using (SqlConnection sqlcon = new SqlConnection(connectionString))
                {
                    using (SqlCommand cmd = sqlcon.CreateCommand())
                    {
                        cmd.CommandText = GetComandR153();
                        cmd.Parameters.AddWithValue("@depid", depId);
                        sqlcon.Open();
                        cmd.ExecuteNonQuery();
                    }
                }
                return new ErrorMesage()
                {
                    Error = false
                };
            }
            catch (Exception ex)
            {
                return new ErrorMesage()
                {
                    Error = true,
                    Exception = ex
                };
            }
        }

        /// <summary>
        /// Same error contract as UpdateTvaRectif. With dbVer at 148 or lower, the script only
        /// updates TProduct; above that, it also writes a TPriceChangeDoc header and one
        /// TPriceChange row per product.
        /// </summary>
        private ErrorMesage UpdateTva(int depId)
        {
            try
            {
                using (SqlConnection sqlcon = new SqlConnection(connectionString))
                {
                    using (SqlCommand cmd = sqlcon.CreateCommand())
                    {
                        if (dbVer <= 148)
                        {
                            cmd.CommandText = GetCommand148();
                        }
                        else
                        {
                            cmd.CommandText = GetComand153();
                        }
                        cmd.Parameters.AddWithValue("@depid", depId);
                        sqlcon.Open();
                        cmd.ExecuteNonQuery();
                    }
                }
                return new ErrorMesage()
                {
                    Error = false
                };
            }
            catch (Exception ex)
            {
                return new ErrorMesage()
                {
                    Error = true,
                    Exception= ex
                };
            }
        }

        /// <summary>
        /// Runs on the pool thread once the update finishes. There InvokeRequired is true, so
        /// UpdateTvaEnd is marshalled onto the UI thread, where it can touch loadingCircle1 and
        /// show dialogs.
        /// </summary>
        private void UpdateTvaCallback(IAsyncResult result)
        {
            Func<int, ErrorMesage> asyncDelegate = (result.AsyncState as Func<int, ErrorMesage>);
            ErrorMesage success = asyncDelegate.EndInvoke(result);
            if (this.InvokeRequired)
            {
                this.Invoke(new Action<ErrorMesage>(UpdateTvaEnd), success);
            }
            else
            {
                UpdateTvaEnd(success);
            }
        }

        /// <summary>
        /// Stops the spinner, reports the outcome and closes the form whether or not the update
        /// succeeded. On failure it tells the user to change the VAT by hand in the product
        /// catalogue.
        /// </summary>
        private void UpdateTvaEnd(ErrorMesage e)
        {
            loadingCircle1.Active = false;
            loadingCircle1.Visible = false;
            if (e.Error)
            {
                MessageBox.Show("Eroare baza de date.\r\r"+e.Exception.Message+"\r\nEfectuati schimbarea TVA-ul manual din catalogul de produse.", "CalveRio", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            else
            {
                MessageBox.Show("Modificare a fost efectuata cu succes.", "CalveRio", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            Close();
        }

        /// <summary>
        /// The 9% row in TVat is created if it is missing, and its existing id is reused otherwise.
        /// The gross price is kept and the net price and VAT are derived from it: priceWithVat
        /// 10.90 gives priceWithoutVat ROUND(10.90/1.09,4) = 10.0000 and priceVat 0.9000.
        /// </summary>
        private string GetCommand148()
        {
            return @"
DECLARE @vatId smallint
IF (NOT EXISTS(SELECT 1 FROM TVat WHERE vatValue=9.00))
BEGIN
	INSERT INTO TVat (name,description,vatValue,active,orderFlag)
	VALUES ('TVA 9%','',9.00,1,2)
	SET @vatId = SCOPE_IDENTITY()
END
ELSE
BEGIN
	SELECT @vatId = id FROM TVat WHERE vatValue=9.00
END
;

UPDATE TProduct SET 
priceWithoutVat = ROUND(priceWithVat / 1.09,4) ,
priceWithVat =      priceWithVat,
priceVat  =  priceWithVat - ROUND(priceWithVat / 1.09,4),
vat_id = @vatId
WHERE department_id = @depid
;";
        }

        private string GetComand153()
        {
            return @"
DECLARE @vatId smallint
IF (NOT EXISTS(SELECT 1 FROM TVat WHERE vatValue=9.00))
BEGIN
	INSERT INTO TVat (name,description,vatValue,active,orderFlag)
	VALUES ('TVA 9%','',9.00,1,2)
	SET @vatId = SCOPE_IDENTITY()
END
ELSE
BEGIN
	SELECT @vatId = id FROM TVat WHERE vatValue=9.00
END


DECLARE @data DATETIME ,@prcid INT

SET @data = GETDATE()

INSERT INTO TPriceChangeDoc ([number],[changeDate],[description],[receptionNote_id],[inputReport_id],[user_id])
SELECT (SELECT COALESCE(MAX(NUMBER),0) + 1 FROM [TPriceChangeDoc]) AS [number]
      ,@data AS [changeDate]
      ,'Schimbare cota TVA 9%' as [description]
      ,null as [receptionNote_id]
      ,null as [inputReport_id]
      ,1 as [user_id]
 
SET @prcid = SCOPE_IDENTITY() 

INSERT INTO TPriceChange ([changeDate],[productName],[description],[oldPriceWithoutVat],[oldPriceWithVat]
,[oldPriceVat],[newPriceWithoutVat],[newPriceWithVat],[newPriceVat],[product_id],[user_id],[priceChangeDoc_id])
SELECT  @data,p.name as prodName,'' as descr, priceWithoutVat,priceWithVat,priceVat,
ROUND(priceWithVat / 1.09,4) ,priceWithVat, priceWithVat - ROUND(priceWithVat / 1.09,4),
id as prodid,1 as userID,@prcid as prichd
FROM TProduct p WHERE department_id = @depid

UPDATE TProduct SET 
priceWithoutVat = ROUND(priceWithVat / 1.09,4) ,
priceWithVat =      priceWithVat,
priceVat  =  priceWithVat - ROUND(priceWithVat / 1.09,4),
vat_id = @vatId
WHERE department_id = @depid
";
        }

        private string GetComandR153()
        {
            return @"
DECLARE @vatId smallint, @vatId24 smallint
SELECT @vatId = id FROM TVat WHERE vatValue=9.00
SELECT @vatId24 = id FROM TVat WHERE vatValue=24.00

DECLARE @data DATETIME ,@prcid INT

SET @data = GETDATE()

INSERT INTO TPriceChangeDoc ([number],[changeDate],[description],[receptionNote_id],[inputReport_id],[user_id])
SELECT (SELECT COALESCE(MAX(NUMBER),0) + 1 FROM [TPriceChangeDoc]) AS [number]
      ,@data AS [changeDate]
      ,'Schimbare cota TVA 24%' as [description]
      ,null as [receptionNote_id]
      ,null as [inputReport_id]
      ,1 as [user_id]
 
SET @prcid = SCOPE_IDENTITY() 

INSERT INTO TPriceChange ([changeDate],[productName],[description],[oldPriceWithoutVat],[oldPriceWithVat]
,[oldPriceVat],[newPriceWithoutVat],[newPriceWithVat],[newPriceVat],[product_id],[user_id],[priceChangeDoc_id])
SELECT  @data,p.name as prodName,'' as descr, priceWithoutVat,priceWithVat,priceVat,
ROUND(priceWithVat / 1.24,4) ,priceWithVat, priceWithVat - ROUND(priceWithVat / 1.24,4),
id as prodid,1 as userID,@prcid as prichd
FROM TProduct p WHERE department_id <> @depid AND vat_id = @vatId

UPDATE TProduct SET 
priceWithoutVat = ROUND(priceWithVat / 1.24,4) ,
priceWithVat =      priceWithVat,
priceVat  =  priceWithVat - ROUND(priceWithVat / 1.24,4),
vat_id = @vatId24
WHERE department_id <> @depid AND vat_id = @vatId
";
        }
    }
}
