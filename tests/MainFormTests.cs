using System;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Windows.Forms;
using CalveRio.Utils;
using Xunit;

namespace BrabeRen.Tests
{
    // Each test runs MainForm's jobs against the SQL Server stand-in on a fresh sample database.
    public class MainFormTests : IDisposable
    {
        private const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

        private readonly string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private readonly Process server;
        private readonly string connectionString;
        private MainForm form;

        public MainFormTests()
        {
            Directory.CreateDirectory(folder);
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            string stub = Path.Combine(Path.GetDirectoryName(typeof(MainFormTests).Assembly.Location), "sqlserver.py");
            server = Process.Start(new ProcessStartInfo("python3", string.Format("\"{0}\" \"{1}\" {2}", stub, Path.Combine(folder, "calverio.db"), port))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            server.StandardOutput.ReadLine();
            connectionString = string.Format("Data Source=localhost,{0};User ID=calverio;Password=calverio", port);
        }

        public void Dispose()
        {
            if (form != null)
            {
                form.Dispose();
            }
            server.Kill();
            server.WaitForExit();
            Directory.Delete(folder, true);
        }

        private void Start()
        {
            form = new MainForm();
            Ini settings = new Ini(Path.Combine(folder, "CalveRio.ini"));
            settings.SetValue("Database", "ConnectionString", connectionString);
            // under the test host Application.StartupPath is not this folder: MainForm's settings are pointed here
            typeof(MainForm).GetField("MainConfig", Private).SetValue(null, settings);
            Call("MainForm_Load", null, EventArgs.Empty);
        }

        private object Call(string method, params object[] args)
        {
            return typeof(MainForm).GetMethod(method, Private).Invoke(form, args);
        }

        private T Get<T>(string field)
        {
            return (T)typeof(MainForm).GetField(field, Private).GetValue(form);
        }

        private int Count(string sql)
        {
            using (SqlConnection sqlcon = new SqlConnection(connectionString))
            using (SqlCommand cmd = new SqlCommand(sql, sqlcon))
            {
                sqlcon.Open();
                return Convert.ToInt32(cmd.ExecuteScalar());
            }
        }

        private int AtVat(int vat, string where)
        {
            return Count("SELECT COUNT(*) FROM TProduct p JOIN TVat v ON v.id = p.vat_id WHERE v.vatValue = " + vat + " AND " + where);
        }

        [Fact]
        public void Start_ListsDepartmentsAndVersion()
        {
            Start();

            Assert.Equal(new[] { "--alegeti un departament--", "Bauturi", "Lactate", "Panificatie" },
                Get<BorderCombobox>("borderCombobox1").Items.Cast<Department>().Select(d => d.name));
            Assert.Equal("Versiune baza de date:153", Get<Label>("labelAlte").Text);
        }

        [Fact]
        public void ChangeVat_Version153_MovesDepartmentTo9WithPriceChanges()
        {
            Start();

            ErrorMesage result = (ErrorMesage)Call("UpdateTva", 1);

            Assert.False(result.Error);
            Assert.Equal(2, AtVat(9, "department_id = 1"));
            Assert.Equal(0, AtVat(9, "department_id <> 1"));
            Assert.Equal(1, Count("SELECT COUNT(*) FROM TProduct WHERE id = 1 AND priceWithoutVat = 2.2752 AND priceVat = 2.48 - 2.2752"));
            Assert.Equal(2, Count("SELECT COUNT(*) FROM TPriceChange c JOIN TPriceChangeDoc d ON d.id = c.priceChangeDoc_id WHERE d.description = 'Schimbare cota TVA 9%' AND c.newPriceWithoutVat = ROUND(c.oldPriceWithVat / 1.09, 4)"));
            Assert.Equal(2, Count("SELECT number FROM TPriceChangeDoc WHERE description = 'Schimbare cota TVA 9%'"));
        }

        [Fact]
        public void ChangeVat_Version148_OnlyUpdatesProducts()
        {
            Count("DROP TABLE DatabaseVersion");
            Start();

            ErrorMesage result = (ErrorMesage)Call("UpdateTva", 1);

            Assert.Equal("Versiune baza de date:148", Get<Label>("labelAlte").Text);
            Assert.False(result.Error);
            Assert.Equal(2, AtVat(9, "department_id = 1"));
            Assert.Equal(0, Count("SELECT COUNT(*) FROM TPriceChange"));
            Assert.Equal(1, Count("SELECT COUNT(*) FROM TPriceChangeDoc"));
        }

        [Fact]
        public void Rectify_MovesOtherDepartmentsFrom9To24()
        {
            Start();
            Call("UpdateTva", 1);
            Call("UpdateTva", 2);

            ErrorMesage result = (ErrorMesage)Call("UpdateTvaRectif", 1);

            Assert.False(result.Error);
            Assert.Equal(2, AtVat(9, "department_id = 1"));
            Assert.Equal(0, AtVat(9, "department_id <> 1"));
            Assert.Equal(1, Count("SELECT COUNT(*) FROM TProduct WHERE id = 3 AND priceWithoutVat = 4 AND priceVat = 0.96"));
            Assert.Equal(1, Count("SELECT COUNT(*) FROM TPriceChange c JOIN TPriceChangeDoc d ON d.id = c.priceChangeDoc_id WHERE d.description = 'Schimbare cota TVA 24%'"));
            Assert.Equal(4, Count("SELECT number FROM TPriceChangeDoc WHERE description = 'Schimbare cota TVA 24%'"));
        }

        [Fact]
        public void ChangeVat_RefusedByDatabase_ReturnsItsError()
        {
            Start();
            Count("DROP TABLE TPriceChange");

            ErrorMesage result = (ErrorMesage)Call("UpdateTva", 1);

            Assert.True(result.Error);
            Assert.IsType<SqlException>(result.Exception);
            Assert.Contains("TPriceChange", result.Exception.Message);
        }
    }
}
