#!/usr/bin/env bash
# Stand-in for Windows: seeds Mono's registry store as a Windows 11 machine (build 22631, 23H2,
# AMD64) with Edge Chromium, Office 16 Click-to-Run and, on a fresh store, System Restore on.
# A key whose values.xml exists is left as it is. HKLM lives under $MONO_REGISTRY_PATH
# (else /etc/mono/registry), HKCU under ~/.mono/registry.
machine=${MONO_REGISTRY_PATH:-/etc/mono/registry}/LocalMachine
user=$HOME/.mono/registry/CurrentUser

seed() { # key folder, then name type data for each value; fails when the key is already there
  local dir=$1; shift
  [[ -f $dir/values.xml ]] && return 1
  mkdir -p "$dir"
  { echo '<values>'; while (($#)); do printf '<value name="%s"\ntype="%s">%s</value>\n' "$1" "$2" "$3"; shift 3; done; echo '</values>'; } > "$dir/values.xml"
}

seed "$machine/system/currentcontrolset/control/session manager/environment" PROCESSOR_ARCHITECTURE string AMD64
seed "$machine/software/microsoft/windows nt/currentversion" CurrentBuildNumber string 22631 DisplayVersion string 23H2 ReleaseId string 2009 &&
  seed "$machine/software/microsoft/windows nt/currentversion/systemrestore" RPSessionInterval int 1
seed "$machine/software/microsoft/office/clicktorun/configuration" VersionToReport string 16.0.17928.20114 ProductReleaseIds string O365ProPlusRetail
seed "$user/software/microsoft/edge/blbeacon" version string 131.0.2903.86
exit 0
