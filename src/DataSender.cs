/*
 * Sends one DataPackage over HTTP: it stamps the launch command's sending time, serializes the
 * package with DataContractJsonSerializer and posts text carrying the version and the JSON.
 * Failures are swallowed, so the caller gets no signal that delivery failed.
 */
namespace Ralnotro.MobileDissector.Tracker
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Net.Http;
    using System.Runtime.Serialization;
    using System.Runtime.Serialization.Json;
    using System.Threading.Tasks;

    internal class DataSender
    {
        public async Task RequestSendDataAsync(DataPackage dataPackage)
        {
            // SingleOrDefault yields null when the list has no LaunchingCommand and throws if it
            // has more than one.
            LaunchingCommand launchCommand = dataPackage.Commands.OfType<LaunchingCommand>().SingleOrDefault();
            if (launchCommand != null)
            {
                launchCommand.SendingTime = TimeUtility.NowDateTimeString;
            }
            var dataPackageInJsonString = SerializeDataPackage(dataPackage);
            var contentString = string.Format("v={0}&json={1}", dataPackage.Version, dataPackageInJsonString);

            using var client = new HttpClient();
            var content = new StringContent(contentString);
            Uri uri = new Uri("http://recv.analytics.example/default.aspx");
            try
            {
                // EnsureSuccessStatusCode throws HttpRequestException for a non-success reply, so
                // bad statuses and network errors end in the same empty catch.
                var result = await client.PostAsync(uri, content);

                // checks whether success
                result.EnsureSuccessStatusCode();
            }
            catch (HttpRequestException)
            {
                // ignore any network exceptions, because a low cost of sending failure is acceptable
            }
        }
        /// <summary>
        /// Serialize data package to JSON string
        /// </summary>
        /// <param name="dataPackage">Data package</param>
        /// <returns>JSON string of data package</returns>
        public string SerializeDataPackage(DataPackage dataPackage)
        {
            // AsNeeded makes the serializer add a type hint to each command, because the list's
            // declared element type is the abstract DataPackageCommand while its items are
            // subclasses.
            var dataPackageSerializer = new DataContractJsonSerializer(typeof(DataPackage), new DataContractJsonSerializerSettings { EmitTypeInformation = EmitTypeInformation.AsNeeded });

            MemoryStream ms = new MemoryStream();
            dataPackageSerializer.WriteObject(ms, dataPackage);
            // Rewinding is needed after writing; otherwise the reader would start at the end and
            // return an empty string.
            ms.Seek(0, SeekOrigin.Begin);
            StreamReader sr = new StreamReader(ms, true);
            return sr.ReadToEnd();
        }

    }
}
