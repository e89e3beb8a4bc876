namespace BrabeRen
{
    public class Department
    {
        public int Id { get; set; }
        public string name { get; set; }
    }
}
