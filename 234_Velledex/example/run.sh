#!/usr/bin/env bash
# Runs UpdateShell (234) under Mono on a folder of its own: writes the registry section that the
# bootstrapper reads (Mono's registry emulation, under MONO_REGISTRY_PATH), the folders it names and
# a one-application package, then updates from the package and uninstalls its content.
# Usage (from the root, after the build): bash 234_Velledex/example/run.sh [work folder]
set -euo pipefail
root=$(cd "$(dirname "$0")/../.." && pwd)
work=${1:-$(mktemp -d)}
export MONO_IOMAP=all MONO_REGISTRY_PATH=$work/registry
mkdir -p "$work"/{incoming,temp,contents,audit,unload,package/Contents/APP-1}
: > "$work/audit/AuditRepository.txt"

section=$MONO_REGISTRY_PATH/LocalMachine/software/classes/hcp/velledex_process_management/platformcommunications/8ef8aa7d-07fa-45ad-ada4-62341f0d1aa7
mkdir -p "$section"
{
  echo '<values>'
  for key in Incoming Temp Contents Audit UnloadFiles; do
    folder=$(echo "$key" | tr 'A-Z' 'a-z'); [ "$key" = UnloadFiles ] && folder=unload
    echo "<value name=\"${key}Folder\" type=\"string\">$work/$folder/</value>"
  done
  echo '<value name="OverrideMode" type="string">False</value>'
  echo '</values>'
} > "$section/values.xml"

# The package: manifest.xml (CMS package version 1) and Contents/<content ID>/<file>; the file
# name is the package ID.
echo 'tool bytes' > "$work/package/Contents/APP-1/tool.exe"
cat > "$work/package/manifest.xml" <<XML
<?xml version="1.0" encoding="utf-8"?>
<CmsPackageBase xmlns:xsi="http://www.w3.org/2001/XMLSchema-instance" xsi:type="CmsPackageVersion1">
  <Contents>
    <Content>
      <ContentDependency />
      <ContentTypeDetail Type="Application">
        <Item Key="CreationDate" Value="2024-05-01" />
      </ContentTypeDetail>
      <Description>Example tool</Description>
      <FileName>tool.exe</FileName>
      <Id>APP-1</Id>
      <InstallType>None</InstallType>
      <IsCore>false</IsCore>
      <Publisher>Example</Publisher>
      <Version>1.2</Version>
    </Content>
  </Contents>
  <PackageInformation>
    <PackageFileName>ExampleTool.cmspkg</PackageFileName>
    <PackageId>ExampleTool</PackageId>
    <Version>1.0</Version>
  </PackageInformation>
</CmsPackageBase>
XML
(cd "$work/package" && zip -qr "$work/incoming/ExampleTool.cmspkg" manifest.xml Contents)

shell="mono $root/234_Velledex/bin/Debug/net48/UpdateShell.exe"
set +e
$shell update "file://$work/incoming/ExampleTool.cmspkg"; echo "update: exit code $?"
ls "$work/contents"
$shell uninstall APP-1; echo "uninstall: exit code $?"
$shell uninstall APP-1; echo "uninstall again: exit code $?"
$shell; echo "no arguments: exit code $?"
cat "$work/audit/AuditRepository.txt"
