/*
 * Checks how ARS_CONFIG values are read back through the ArsConfig page's GetConfigValueForValue
 * call: a pair that is set, a node that is not set, and a config name that contains a slash.
 */
using Xunit;

namespace IXRANOR.Tests
{
    public class ArsConfigTests
    {
        private readonly Site site = new Site();

        /// <summary>
        /// Posts the config and node names to the page and returns the text of the configValue
        /// element in the reply.
        /// </summary>
        private string Read(string configName, string nodeName)
        {
            return site.Post("ArsConfig.aspx", "GetConfigValueForValue", "configName", configName, "nodeName", nodeName).Element("configValue").Value;
        }

        [Fact]
        public void ASettingRowComesBackAndAnUnsetPairIsEmpty()
        {
            Site.Sql("INSERT INTO ARS_CONFIG VALUES('TestConfig', 'Key1', 'value-1')");

            Assert.Equal("value-1", Read("TestConfig", "Key1"));
            Assert.Equal("", Read("TestConfig", "NoSuchNode"));
        }

        [Fact]
        public void AConfigNameThatIsNoPlainFileNameIsNotRead()
        {
            Site.Sql("INSERT INTO ARS_CONFIG VALUES('Test/Config', 'Key1', 'hidden')");

            Assert.Equal("", Read("Test/Config", "Key1"));
        }
    }
}
