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
            // The case of the given path is kept, and only a leading folder is cut off.
            Assert.Equal("Car.xaml", XamlEditor.IO.Path.GetRelativePath(s + "Projects" + s + "Cars" + s + "Car.xaml", dir));
            Assert.Equal(".." + s + "cars2" + s + "car.xaml", XamlEditor.IO.Path.GetRelativePath(s + "projects" + s + "cars2" + s + "car.xaml", dir));
        }

        [Fact]
        public void GetTempName_MarksTheExtension()
        {
            Assert.Equal("scene.~xaml", XamlEditor.IO.Path.GetTempName("scene.xaml"));
            Assert.Equal("scene.~", XamlEditor.IO.Path.GetTempName("scene"));
        }
    }
}
