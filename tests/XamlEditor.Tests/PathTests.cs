using Xunit;

namespace XamlEditor.Tests
{
    public class PathTests
    {
        [Fact]
        public void GetRelativePath_ClimbsToTheCommonFolder()
        {
            // File › Save writes the input and output names relative to the project folder.
            string s = System.IO.Path.DirectorySeparatorChar.ToString();
            string dir = s + "projects" + s + "cars";

            Assert.Equal("car.xaml", XamlEditor.IO.Path.GetRelativePath(dir + s + "car.xaml", dir));
            Assert.Equal("." + s + "car.xaml", XamlEditor.IO.Path.GetRelativePath(dir + s + "car.xaml", dir, true));
            Assert.Equal(".." + s + "shared" + s + "wheel.png", XamlEditor.IO.Path.GetRelativePath(s + "projects" + s + "shared" + s + "wheel.png", dir, false));
        }
    }
}
