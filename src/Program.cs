/*
 * Exports each non-null employee image from a database table to a PNG-named file, grouped into
 * folders by company and service center. Main loads all matching rows into a DataSet, writes each
 * row's raw bytes under the configured root folder, then reports the count or the error and waits
 * for Enter.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.IO;


namespace norleMex
{
    class Program
    {
        static void Main(string[] args)
        {
            try
            {
                Console.Clear();
                Console.Write("Processing........");
                string query = " SELECT Company, ServiceCenter, EmployeeNo, EmployeeImage FROM [pribeVik_Employee] WITH(NOLOCK) where EmployeeImage IS NOT NULL ";
                SqlDataAdapter adapter = new SqlDataAdapter(query, ConfigurationManager.ConnectionStrings["pribeVikLocalDB"].ConnectionString);
                DataSet ds = new DataSet();
                adapter.Fill(ds);
                if (ds != null && ds.Tables != null && ds.Tables[0] != null && ds.Tables[0].Rows.Count > 0)
                {
                    string path = ConfigurationManager.AppSettings["FolderPath"];
                    int i = 0;
                    foreach (DataRow row in ds.Tables[0].Rows)
                    {
                        string fileName = row["EmployeeNo"].ToString();
                        // FolderPath is concatenated directly, so it must end with a separator;
                        // for example "C:\Img\" with company A, center 7 and employee 12 gives
                        // C:\Img\A\7\12.png.
                        string imagePath = path + row["Company"].ToString() + "\\" + row["ServiceCenter"].ToString() + "\\" + fileName + ".png";
                        if (!Directory.Exists(Path.GetDirectoryName(imagePath))) Directory.CreateDirectory(Path.GetDirectoryName(imagePath));
                        byte[] bytes = (byte[])row["EmployeeImage"];
                        // WriteAllBytes overwrites an existing file, so rows repeating an
                        // EmployeeNo within one folder keep only the last image.
                        File.WriteAllBytes(imagePath, bytes);
                        i++;
                    }
                    Console.Clear();
                    Console.Write(i.ToString() + " -Employee Images Created Successfully.");
                }
                else
                {
                    Console.Clear();
                    Console.Write("No data found!");
                }
                Console.ReadLine();
            }
            catch (Exception ex)
            {
                Console.Clear();
                Console.Write("Error Occured- " + ex.Message + " " + ex.StackTrace);
                Console.ReadLine();
            }
        }
    }
}
