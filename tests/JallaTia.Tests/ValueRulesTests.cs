/*
 * Checks the Persian date format and which email addresses EmailClass accepts.
 */
using System;
using JallaTia.Classes;
using JallaTia.WpfClasses.Services;
using Xunit;

namespace JallaTia.Tests
{
    public class ValueRulesTests
    {
        [Fact]
        public void GetPersianDateGivesTheSolarHijriDate()
        {
            Assert.Equal("1400-1-1", ConstantVariable.getPersianDate(new DateTime(2021, 3, 21)));
        }

        [Fact]
        public void IsValidAcceptsAddressesAndRefusesMalformedOnes()
        {
            var email = new EmailClass();

            Assert.True(email.IsValid("backup.admin@gmail.com"));
            // Consecutive dots are refused, as is an address that has no @.
            Assert.False(email.IsValid("backup..admin@gmail.com"));
            Assert.False(email.IsValid("backup.admin.gmail.com"));
        }
    }
}
